namespace BraroLin.Common.ActiveSync
{
    /// <summary>
    /// Values are grouped by vendor in blocks of 100, but the blocks are not listed in numeric
    /// order. Several names share one value, so check every block for collisions before adding a
    /// number.
    /// </summary>
    public enum TerminalModel
    {
        //Общее
        Unknown = 0,
        /// <summary>
        /// Unknown and Undefined are both 0, which is also default(TerminalModel), so an unset
        /// field reads as either name.
        /// </summary>
        Undefined = 0,

        //Виртуальный сканер
        VirtualScanner = 100,

        //CipherLab

        CipherLab9500CE = 200,
        CipherLab9400CE = 201,
        CipherLab9300CE = 202,
        CipherLab9600CE = 203,

        CipherLab9500PPC = 204,
        CipherLabCP30 = 205,
        CipherLabCP50 = 206,

        CipherLab9200 = 207,
        CipherLab9700 = 208,
        /// <summary>
        /// CipherLab9700CE equals CipherLab9700 (208), so once stored the two cannot be told apart.
        /// </summary>
        CipherLab9700CE = 208,

        //Unitech
        UnitechPA600 = 300,
        UnitechHT660 = 301,
        UnitechPA500 = 302,
        UnitechPA962 = 303,
        UnitechHT680 = 304,
        UnitechPA968II = 305,
        UnitechHT660e = 306,
        UnitechPA690 = 307,

        //Metrologic
        MetrologicOptimusPDA = 400,

        //Velrara
        VelraraJetNET = 500,
        VelraraJet500 = 501,
        VelraraKymanNET = 502,
        VelraraKyman500 = 503,
        VelraraRhinoNET = 504,
        VelraraFColorNET = 505,
        VelraraMemorNET = 506,
        VelraraMemor500 = 507,
        VelraraMemor500Pxa310 = 508,
        VelraraViperCE = 509,
        VelraraViperNET = 510,
        VelraraSkorpio500 = 511,
        VelraraPegaso = 512,
        VelraraFalcon4420 = 513,
        VelraraFalconX3 = 514,
        VelraraElf = 515,
        VelraraSkorpioX3 = 516,
        VelraraMemorX3 = 517,
        /// <summary>
        /// Memor_X3 is the same value as VelraraMemorX3 (517). The block then continues from 518
        /// with unprefixed names.
        /// </summary>
        Memor_X3 = 517,
        MemorX_DT = 518,
        Falcon_X3_plus = 519,
        Falcon_2 = 520,
        BT400 = 521,
        Memor_1D = 522,
        Memor_3_5 = 523,
        VelraraSkorpioX4 = 524,

        //Symbol/Motorola
        SymbolMC1000_420 = 600,
        SymbolMC1000_500 = 601,
        SymbolMC3000_500Core = 602,
        SymbolMC3000_500Prof = 603,
        SymbolWT4090_500 = 604,
        SymbolMC3100_CE600 = 605,
        SymbolMC70_WM500 = 606,
        SymbolMC9190 = 607,
        /// <summary>
        /// Symbol607 is 607, the same value as SymbolMC9190.
        /// </summary>
        Symbol607 = 607,

        SymbolMC2180 = 608,
        SymbolMC2100 = 609,
        /// <summary>
        /// SymbolMC70 is an alias of SymbolMC70_WM500 (606), not a new number. The next free Symbol
        /// value is 618.
        /// </summary>
        SymbolMC70 = SymbolMC70_WM500,
        SymbolMC9000 = 610,
        SymbolMC9090K = 611,
        Symbol_MC9000_K = 612,
        SymbolMC75 = 613,
        SymbolMC3090 = 614,
        SymbolMC55 = 615,
        SymbolMC65 = 616,
        SymbolMC67 = 617,


        //Honeywell
        HoneywellDolphin7600 = 700,
        HoneywellDolphin6100 = 701,
        HoneywellDolphin6110 = 702,
        HoneywellDolphin7850 = 703,
        HoneywellDolphin9950 = 704,
        HoneywellDolphin9951 = 705,
        HoneywellDolphin7900 = 706,
        HoneywellDolphin9500 = 707,
        HoneywellDolphin9700 = 708,
        HoneywellDolphin6500 = 709,
        HoneywellDolphin6000 = 710,
        HoneywellDolphin60S = 711,
        HoneywellDolphin70E = 712,
        HoneywellDolphin6500WM = 713,
        HoneywellMX7Tecton = 714,
        HoneywellMX7TectonWM = 715,
        HoneywellScanPal5100 = 716,
        HoneywellIntermecCK3X= 717,
        HoneywellIntermecCK3R = 718,
        /// <summary>
        /// CK3X and CK3R are aliases of 717 and 718.
        /// </summary>
        CK3X = 717,
        CK3R = 718,

        //HHP
        HHP_CN3_701 = 1300,
        HHP_CN4_701 = 1301,
        HHP_CN3_MX_2614 = 1302,
        HHP_CN70 = 1303,
        HHP_CN70e = 1304,
        HHP_CN70PocketDriver = 1305,
        HHP_CN70eRFID = 1306,

        //Sii
        Sii_TypicalHost = 1400,

        //Bluebird
        BluebirdPidionBIP7000 = 800,

        //Casio
        CasioIT3100 = 900,
        CasioIT600 = 901,
        CasioDTX11 = 902,
        CasioDTX7 = 903,
        CasioDTX30 = 904,
        CasioDTX30WM = 905,
        CasioIT800WM = 906,
        CasioIT300 = 907,
        CasioDTX8 = 908,


        PointMobilePM260 = 1000,
        PointMobilePM40 = 1001,
        PointMobilePM200 = 1002,
        PointMobilePM450 = 1003,

        M3MobileM3Sky = 1100,
        M3MobileM3SkySAM = 1101,
        M3MobileM3Orange = 1102,
        M3MobileM3SmartCE = 1103,
        M3MobileM3SmartWM = 1104,
        M3MobileM3T = 1105,
        M3MobileM3OrangePlus = 1106,
        M3MobilePos = 1107,
        M3MobileMM3 = 1108,

        //Mobile Base
        MobileBaseDs5 = 1200
    }
}
