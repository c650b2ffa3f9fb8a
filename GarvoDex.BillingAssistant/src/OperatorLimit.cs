namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// Positions of the rights in a user's right string (GarvoDex_loginuser.lim); each equals the
    /// number in the name of its check box in RightsMgForm (pw20 is position 20).
    /// </summary>
    public static class OperatorLimit
    {
        public const int Limit_DateImportBill = 20;
        public const int Limit_DateImportExcel = 21;
        public const int Limit_pendingbill_ExportBill = 30;
        public const int Limit_pendingbill_queryBill = 31;
        public const int Limit_pendingbill_MergeBill = 32;
        public const int Limit_pendingbill_Mergesplit = 33;
        public const int Limit_pendingbill_FPexport = 34;
        public const int Limit_pendingbill_FPKP = 35;
        public const int Limit_pendingbill_FPprint = 36;
        public const int Limit_pendingbill_FPDel = 37;
        public const int Limit_pendingbill_FPRefresh = 38;
        public const int Limit_solvedbill_queryBill = 51;
        public const int Limit_solvedbill_restoreBill = 52;
        public const int Limit_solvedbill_uselessBill = 53;
        public const int Limit_solvedbill_RWFP = 55;
        public const int Limit_solvedbill_FPRefresh = 56;
        public const int Limit_uselessbill_queryBill = 61;
        public const int Limit_uselessbill_restoreBill = 62;
        public const int Limit_uselessbill_FPRefresh = 64;
        public const int Limit_KPreport_queryBill = 70;
        public const int Limit_KPreport_Refresh = 71;
        public const int Limit_SyssetingXSFinfo_query = 80;
        public const int Limit_SyssetingSysParm_query = 90;
        public const int Limit_OperatorSetting_query = 100;
        public const int Limit_Other_Othersquery = 110;
        public const int Limit_Other_Othersmod = 111;
        public const int Limit_Other_OthersDel = 112;
        public const int Limit_Help_aboutSoft = 120;
        public const int Limit_Help_SoftRegister = 121;
        public const int Limit_Help_Remote = 123;
        public const int Limit_Help_OnlineUpdate = 124;
        public const int Limit_Help_Officiaweb = 125;
        public const int Limit_Help_ProblemBack = 127;
        public const int Limit_PtypeDkpinfo_query = 130;
        public const int Limit_PtypeDkpinfo_add = 131;
        public const int Limit_PtypeDkpinfo_mod = 132;
        public const int Limit_PtypeDkpinfo_Del = 133;
    }
}
