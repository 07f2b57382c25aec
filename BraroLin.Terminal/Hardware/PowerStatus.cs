using System.Runtime.InteropServices;


namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Уровень зарядки батарей.
    /// </summary>
    public enum BatteryChargeStatus : byte
    {
        /// <summary>
        /// Высокий.
        /// </summary>
        High = 0x00000001,

        /// <summary>
        /// Низкий.
        /// </summary>
        Low = 0x00000002,

        /// <summary>
        /// Критический.
        /// </summary>
        Critical = 0x00000004,

        /// <summary>
        /// Заряжается.
        /// </summary>
        Charging = 0x00000008,

        /// <summary>
        /// Нет батареи.
        /// </summary>
        NoBattery = 0x00000080,

        /// <summary>
        /// Неизвестно.
        /// </summary>
        Unknown = 0x000000FF,
    }    
    
    /// <summary>
    /// Chemical composition of a battery. 
    /// </summary>
    public enum BatteryChemistry
    {
        /// <summary>
        /// An alkaline battery.
        /// </summary>
        Alkaline = 0x01,

        /// <summary>
        /// A nickel-zinc (NiZn) battery.
        /// </summary>
        NiZn = 0x02,

        /// <summary>
        /// A nickel-metal hydride (NiMH) battery.
        /// </summary>
        NiMH = 0x03,

        /// <summary>
        /// A lithium-ion (Li-ion) battery.
        /// </summary>
        LiIon = 0x04,

        /// <summary>
        /// A rechargeable lithium battery.
        /// </summary>
        LiPoly = 0x05,

        /// <summary>
        /// A lithium iron disulfide battery.
        /// </summary>
        LiMnO2 = 0x06,

        /// <summary>
        /// A zinc-air battery.
        /// </summary>
        ZnAir = 0x07,

        /// <summary>
        /// The type of battery chemistry could not be determined.
        /// </summary>
        Unknown = 0xff
    }    
    

    /// <summary>
    /// The state of external power connected to the device. 
    /// </summary>
    public enum PowerLineStatus
    {
        /// <summary>
        /// The device is connected to external power.
        /// </summary>
        Online = 0x01,

        /// <summary>
        /// The device is not connected to external power.
        /// </summary>
        Offline = 0x00,

        /// <summary>
        /// The power cable is in a backup condition.
        /// </summary>
        Backup = 0x02,

        /// <summary>
        /// The power status could not be determined.
        /// </summary>
        Unknown = 0xff
    }


    /// <summary>
    /// Statistics about the system off power source. 
    /// </summary>
    public class PowerStatus
    {
        /// <summary>
        /// Field order, types and reserved bytes must match the native structure exactly, since
        /// Sequential layout fixes each offset. Reordering, removing or retyping a field shifts
        /// every later field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SYSTEM_POWER_STATUS_EX2
        {
            /// <summary>
            /// The cast in PowerLineStatus passes values that have no named member through as bare
            /// numbers.
            /// </summary>
            public byte acLineStatus;
            /// <summary>
            /// The member values are single bits, so combined flags such as 0x09 (High plus
            /// Charging) come out as an unnamed BatteryChargeStatus value.
            /// </summary>
            public byte batteryFlag;
            public byte batteryLifePercent;
            /// <summary>
            /// Padding that puts the following int on a 4-byte offset; dropping it misaligns every
            /// field after it.
            /// </summary>
            public byte reserved1;
            /// <summary>
            /// As an int, the 0xFFFFFFFF "unknown" value reads as -1.
            /// </summary>
            public int batteryLifeTime;
            public int batteryFullLifeTime;
            /// <summary>
            /// Keeps the next group of bytes in the same place as in the native layout; see
            /// reserved1.
            /// </summary>
            public byte reserved2;
            public byte backupBatteryFlag;
            public byte backupBatteryLifePercent;
            public byte reserved3;
            public int backupBatteryLifeTime;
            public int backupBatteryFullLifeTime;
            /// <summary>
            /// Millivolts; the getter multiplies by 0.001, so 3700 reads as 3.7.
            /// </summary>
            public int batteryVoltage;
            /// <summary>
            /// Milliamps; scaled by 0.001 in the getter, so -250 reads as -0.25.
            /// </summary>
            public int batteryCurrent;
            public int batteryAverageCurrent;
            /// <summary>
            /// Scaled by 0.001 in the getter, so 1500 reads as 1.5.
            /// </summary>
            public int batteryAverageInterval;
            public int batterymAHourConsumed;
            /// <summary>
            /// Tenths of a degree; 322 reads as 32.2.
            /// </summary>
            public int batteryTemperature;
            public int backupBatteryVoltage; 
            /// <summary>
            /// Trailing byte: 53 bytes of fields round up to a multiple of 4, so Marshal.SizeOf
            /// reports 56.
            /// </summary>
            public byte batteryChemistry;
        }

        /// <summary>
        /// coredll.dll exists only on Windows CE. SetLastError makes the failure code readable
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        static extern private bool GetSystemPowerStatusEx2([In, Out] ref SYSTEM_POWER_STATUS_EX2 pStatus, int dwLen, bool fUpdate);

        /// <summary>
        /// One buffer per instance, overwritten in place by every Update call.
        /// </summary>
        SYSTEM_POWER_STATUS_EX2 Info;

        /// <summary>
        /// Создать.
        /// </summary>
        public PowerStatus()
        {
            // Starts all fields at zero.
            this.Info = new SYSTEM_POWER_STATUS_EX2();
        }

        /// <summary>
        /// Every property getter calls this first, so reading several properties makes several
        /// native calls. The values can come from different moments.
        /// </summary>
        private void Update()
        {         
		    // The struct size goes in as dwLen so the native side knows how many bytes it may
		    // fill. Passing false for fUpdate does not ask for a fresh driver query.
		    GetSystemPowerStatusEx2(ref this.Info, Marshal.SizeOf(this.Info), false);
        }

        /// <summary>
        /// The state of the back battery charge.
        /// </summary>
        public BatteryChargeStatus BackupBatteryChargeStatus { get { Update(); return (BatteryChargeStatus)this.Info.backupBatteryFlag; } }
        
        /// <summary>
        /// The number of seconds of battery life left when the back battery is fully charged.
        /// </summary>
        public int BackupBatteryFullLifeTime { get { Update(); return this.Info.backupBatteryFullLifeTime; } }
        
        /// <summary>
        /// The percentage of full back battery charge remaining. This member can be a value in the range 0 to 100, or 255 if back battery charge percentage is unknown.
        /// </summary>
        public byte BackupBatteryLifePercent { get { Update(); return this.Info.backupBatteryLifePercent; } }
        
        /// <summary>
        /// The number of seconds of battery life remaining on the back battery.
        /// </summary>
        public int BackupBatteryLifeRemaining { get { Update(); return this.Info.backupBatteryLifeTime; } }

        /// <summary>
        /// Current voltage of the back battery in Volts (V).
        /// </summary>
        public double BackupBatteryVoltage { get { Update(); return this.Info.backupBatteryVoltage * 0.001; } }

        /// <summary>
        /// The average battery current usage in Amperes (A).
        /// </summary>
        public double BatteryAverageCurrent { get { Update(); return this.Info.batteryAverageCurrent * 0.001; } }

        /// <summary>
        /// The elapsed time in seconds between BatteryCurrent and BatteryAverageCurrent.
        /// </summary>
        public double BatteryAverageInterval { get { Update(); return this.Info.batteryAverageInterval * 0.001; } }

        /// <summary>
        /// The general charge status of the battery.
        /// </summary>
        public BatteryChargeStatus BatteryChargeStatus { get { Update(); return (BatteryChargeStatus)this.Info.batteryFlag; } }

        /// <summary>
        /// The battery chemistry being used.
        /// </summary>
        public BatteryChemistry BatteryChemistry { get { Update(); return (BatteryChemistry)this.Info.batteryChemistry; } }

        /// <summary>
        /// The instantaneous battery current usage in Amperes (A). This member is positive during charging and negative when discharging.
        /// </summary>
        public double BatteryCurrent { get { Update(); return this.Info.batteryCurrent * 0.001; } }

        /// <summary>
        /// The number of seconds of battery life left when the battery is fully charged.
        /// </summary>
        public int BatteryFullLifeTime { get { Update(); return this.Info.batteryFullLifeTime; } }

        /// <summary>
        /// The percentage of full battery charge remaining. This member can be a value in the range 0 to 100, or 255 if battery charge percentage is unknown.
        /// </summary>        
        public byte BatteryLifePercent { get { Update(); return this.Info.batteryLifePercent; } }

        /// <summary>
        /// The number of seconds of battery life remaining, or 0xFFFFFFFF if remaining seconds are unknown.
        /// </summary>
        public int BatteryLifeRemaining { get { Update(); return this.Info.batteryLifeTime; } }

        /// <summary>
        /// The accumulated mAh drained from the battery. The driver that is supplying estimated battery life information establishes this value. If this driver's estimated battery life capability is not available, this value is cleared by ExtendedVerifySystemPower and does not update. If the driver's battery life estimate is correct, this value will be accurate.
        /// </summary>
        public int BatterymAHourConsumed { get { Update(); return this.Info.batterymAHourConsumed; } }

        /// <summary>
        /// The battery temperature in tenths of a degree Celsius. (32.2 degrees C = 322)
        /// </summary>
        public double BatteryTemperature { get { Update(); return this.Info.batteryTemperature * 0.1; } }

        /// <summary>
        /// Instantaneous battery voltage in Volts (V).
        /// </summary>
        public double BatteryVoltage { get { Update(); return this.Info.batteryVoltage * 0.001; } }

        /// <summary>
        /// The current status of the power supply.
        /// </summary>
        public PowerLineStatus PowerLineStatus { get { Update(); return (PowerLineStatus)Info.acLineStatus; } }
    }
}
