using System;

namespace BraroLin.TeldeLin.Mobile.Client.Exceptions
{
    /// <summary>
    /// Exception type with no message or extra data.
    /// </summary>
    internal class InvalidLicenseException : Exception
    {
        public InvalidLicenseException()
        {
        }
    }
}
