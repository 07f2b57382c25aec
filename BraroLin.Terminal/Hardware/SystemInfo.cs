using System;

namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Предоставляет общую информацию об аппаратном обеспечении, доступном на мобильном терминале.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Возвращает <code>true</code>, если приложение запущено под управлением WindowsMobile (PocketPC, SmartPhone).
        /// В противном случае возвращает <code>false</code>.
        /// </summary>
        public static bool IsWindowsMobile
        {
            get
            {
                // Worked out once on first read and cached in the nullable field for later calls.
                if ( !_isWindowsMobile.HasValue )
                {
                    // http://msdn.microsoft.com/en-us/library/ms838460.aspx
                    // http://msdn.microsoft.com/en-us/library/ms834544.aspx
                    // http://msdn.microsoft.com/en-us/library/ms834545.aspx

                    // The Windows Mobile OSVersion numbers are as follows.
                    // Note that all version numbers for the emulators were obtained against the full
                    // release images - they do not necessarily match up if a partial/custom image is used.

                    // OSVERSION			6.4	6.3	6.1	6.0	5.2	5.1	5.0	4.2	4.2	4.1	4.1	4.20	4.10
                    // VersionString		WM	WM	WM	WM	WM	WM	WM	CE	PPC	HPC	HPC	HPC	HPC
                    // VersionString		6	6	6	6	5	5	5	5	5	4	4	4	4
                    // VersionMajor			6	6	6	6	5	5	4	4	4	4	4	4	4
                    // VersionMinor			4	3	1	0	2	1	0	2	2	1	1	20	10
                    // VersionPlatform		3	3	3	3	5	5	2	4	4	1	1	2	2
                    // PlatformString  		CE	CE	CE	CE	CE	CE	Pocket PC	WCE 4.2.x	Palm-size PC	H/PC: Pro/Handheld PC/2000	WCE	WCE	WCE 4.2x

                    Version osVersion = System.Environment.OSVersion.Version;
                    // Thresholds by major version: 4.x counts only from minor 21 (4.20 gives
                    // false), and 5.x and 6.x from minor 1 (5.0 and 6.0 give false). Any other
                    // major, including 7 and above, gives false.
                    if ( osVersion.Major == 4 )
                    {
                        _isWindowsMobile = ( osVersion.Minor >= 21 );
                    }
                    else if ( osVersion.Major == 5 )
                    {
                        _isWindowsMobile = ( osVersion.Minor >= 1 );
                    }
                    else if ( osVersion.Major == 6 )
                    {
                        _isWindowsMobile = ( osVersion.Minor >= 1 );
                    }
                    else
                    {
                        _isWindowsMobile = false;
                    }
                }
                return _isWindowsMobile.Value;
            }
        }

        /// <summary>
        /// Возвращает <code>true</code>, если "фотоаппарат" (сенсор BarCode считается фотоаппаратом)
        /// присутствует и настроен на работу. В противном случае возвращает <code>false</code>.
        /// </summary>
        public static bool CameraPresent
        {
            get
            {
                // GetValue returns null when the key is missing, hence the fallback to 0. A
                // missing value name yields the supplied default 0. Any nonzero value counts as
                // present, and it is read fresh on each call.
                int cameraPresent = (int)(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\State\Hardware", "Camera", 0) ?? 0);
                return ( cameraPresent != 0 );
            }
        }

        private static bool? _isWindowsMobile = null;
    }
}
