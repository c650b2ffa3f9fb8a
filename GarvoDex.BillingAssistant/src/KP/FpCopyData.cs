using System.Collections.Generic;

namespace GarvoDex.KP
{
    /// <summary>航信 copy-screen invoice: header fields named as the client's import table columns.</summary>
    public class FpCopyData
    {
        public string fpzl, bmbbbh, gfmc, gfsh, gfdzdh, gfyhzh, bz, skr, fhr, kprq, ssyf, xsdjbh, qdbz, zyspmc, yysbz, slv, hjje, hjse;
        public List<FpCopyData_Info> DataList = new List<FpCopyData_Info>();
    }

    public class FpCopyData_Info
    {
        public string fpzl, spmc, ggxh, jldw, sl, dj, je, slv, se, spbh, FLBM, spzl, xsyh, yhsm, lslvbs;
        public int FPHXZ;
    }

    /// <summary>百旺 copy-screen invoice (header).</summary>
    public class BaiWangFpCopyData
    {
        public string bbh, fpdm, fphm, fpzl_dm, fpzt, gf_nsrmc, gf_nsrsbh, gf_dzdh, gf_yhzh, xf_yhzh, kprq, bz, skpbh, ssyf, zyspmc, qdbz, kpr, skr, fhr, sl, hjje, se, jshj;
        public List<BaiWangFpCopyData_Info> Sub_Data = new List<BaiWangFpCopyData_Info>();
    }

    public class BaiWangFpCopyData_Info
    {
        public string fpdm, fphm, fpzl_dm, fpmxxh, spmc, ggxh, jldw, spsl, spdj, je, sl, se, hsbz, scbm, spzl, yhzcbz, yhzc;
    }
}
