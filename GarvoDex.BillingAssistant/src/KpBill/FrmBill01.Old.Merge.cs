/*
 * Merges the grid rows the user selected into one new bill. It reads IDs and a few extension
 * fields from the grid, loads every line of those bills, and either checks the lines for negative
 * totals (mode "0") or combines them by a configurable key (mode "1"). It then inserts a new
 * header copied from the first selected bill, inserts the resulting lines under it, and sets
 * Status to 100 on each source bill. The merge key comes from the comma-separated switches in
 * MProductPara, which the method pads and writes back into the GlobalParameter object it was
 * given. A failed check shows an error and returns before anything is written, and exceptions are
 * logged and shown through MessageDxUtil.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
namespace  GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock,IDelay
    {
        #region 报关单合并独立方法－可独立测试

        /// <summary>
        /// 报关单合并独立方法－可独立测试
        /// </summary>
        private void MergeFp(GlobalParameter parameter, string kptitle, List<int> list)
        {
            // Everything from reading the grid to the final status updates runs inside this try,
            // so an exception from any grid read, query, insert or update is logged and reported
            // to the user instead of reaching the caller.
            try
            {
                // MergePara picks the merge mode, and a null or empty value falls back to "0".
                // Only the values "0" and "1" have branches below.
                string regtype = parameter.MergePara;
                if (string.IsNullOrEmpty(regtype))
                {
                    regtype = "0";
                }

                // Accumulates the selected bill IDs as single-quoted SQL literals, each followed
                // by a comma. The string is later trimmed and split back into one literal per
                // bill.
                string customers = string.Empty;
                List<string> cs = new List<string>();
                List<string> ts = new List<string>();
                // ids keeps the selected bills' IDs in selection order. ids[0] later decides which
                // bill the merged header is copied from.
                List<string> ids = new List<string>();
                // dutyNos, jked_nos and jkxkzs receive only non-empty values from ExtendField5,
                // ExtendField10 and ExtendField9, so a bill with a blank field adds nothing to the
                // merged header's value.
                List<string> dutyNos = new List<string>();
                List<string> jked_nos = new List<string>();

                List<string> jkxkzs = new List<string>();

                // list holds grid row handles. GetRowCellDisplayText returns the text shown in the
                // grid, so every value here is a formatted string rather than the typed cell
                // value.
                foreach (var s in list)
                {
                    string id = winGridView1.GridView1.GetRowCellDisplayText(s, "ID");
                    ids.Add(id);

                    string customer = winGridView1.GridView1.GetRowCellDisplayText(s, "CustomerName");
                    cs.Add(customer);

                    string t = winGridView1.GridView1.GetRowCellDisplayText(s, "Type");

                    // A blank ExtendField5 is skipped, so only bills that carry a value can supply
                    // the header's ExtendField5 below.
                    string dutyNo = winGridView1.GridView1.GetRowCellDisplayText(s, "ExtendField5");
                    if (!string.IsNullOrEmpty( dutyNo))
                    {
                        dutyNos.Add(dutyNo);
                    }

                    string jked_no = winGridView1.GridView1.GetRowCellDisplayText(s, "ExtendField10");
                    if (!string.IsNullOrEmpty( jked_no))
                    {
                        jked_nos.Add(jked_no);
                    }

                    // A blank ExtendField9 is skipped for the same reason, so the joined list
                    // below holds only real values.
                    string jkxkz = winGridView1.GridView1.GetRowCellDisplayText(s, "ExtendField9");
                    if (!string.IsNullOrEmpty(jkxkz))
                    {
                        jkxkzs.Add(jkxkz);
                    }
                    ts.Add(t);
                }

                // These sums of ProductNum and AmountInDuty cover the lines that end up in the
                // merged bill. They are stored as text in the header's ExtendField2 and
                // ExtendField3.
                decimal totalNum = 0;
                decimal totalAmt = 0;
                // Only the first non-empty ExtendField5 in selection order is kept. For example,
                // rows with "", "D1" and "D2" give "D1".
                string ExtendField5Single = dutyNos.Count > 0 ? dutyNos.FirstOrDefault() : "";
                // Duplicates are dropped before joining and first-seen order is kept, so
                // ["P1","P2","P1"] becomes "P1,P2". With no values the header field gets an empty
                // string.
                string Jkxkzstr = jkxkzs.Count > 0 ?string.Join(",", jkxkzs.Distinct().ToList()) : "";
                string Jkedstr = jked_nos.Count > 0 ?string.Join(",", jked_nos.Distinct().ToList()) : "";
                // Builds the header's ExtendField4 from the source IDs with an "H," prefix. IDs 12
                // and 15 give "H,12,15".
                string kpids = string.Join(",", ids.ToArray());
                kpids = "H," + kpids.Trim();
                // mlists collects the lines to insert under the new bill. newmlists, used only in
                // mode "1", remembers keys whose merged quantity and amount both came out as zero,
                // so later lines with that key are dropped too.
                List<GarvoDex_BillRelationInfo> mlists = new List<GarvoDex_BillRelationInfo>();
                List<GarvoDex_BillRelationInfo> newmlists = new List<GarvoDex_BillRelationInfo>();
                for (int i = 0; i < ids.Count; i++)
                {
                    // Doubling each single quote keeps an ID such as O'1 inside its literal as
                    // 'O''1',. The string ends with a trailing comma that is trimmed before use.
                    customers += "'" + (ids[i] ?? "").Replace("'", "''") + "',";
                }

                // When exactly one bill is selected, an extra check runs first. Its lines are
                // grouped by ProductCode, and the merge stops if any group's quantity or
                // tax-inclusive amount sums below zero.
                if (list.Count == 1)
                {
                    // The ID is quote-escaped before it is placed into the filter text, the same
                    // way as in the other queries.
                    string sql = string.Format(" BillID='{0}'", (ids[0] ?? "").Replace("'", "''"));
                    var mlist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(sql);
                    // Example: lines for code C with ProductNum 3 and -5 sum to -2, so C is
                    // reported and the method returns before anything is written.
                    var dd = mlist.GroupBy(a => a.ProductCode).Select(b => new { b.Key, ProductNum = b.Sum(o => o.ProductNum), Amount = b.Sum(o => o.AmountInDuty) }).ToList();
                    var kkk = dd.Where(o => o.ProductNum < 0 || o.Amount < 0);
                    // Only the first offending code is reported, because the loop returns as soon
                    // as it finds one.
                    foreach (var a in kkk)
                    {
                        if (a.ProductNum < 0 || a.Amount < 0)
                        {
                            MessageDxUtil.ShowError(kptitle+"明细商品编码：" + a.Key + "合计为负数，不支持合并！");
                            return;
                        }
                    }
                }

                // customers is empty only when no rows were selected. Otherwise the lines of every
                // selected bill are loaded and handled in the mode chosen by regtype.
                if (!string.IsNullOrEmpty(customers))
                {
                    // error gathers per-product messages. If it is non-empty once the mode
                    // branches finish, the merge is refused before any insert.
                    string error = "";
                    customers = customers.TrimEnd(',');

                    List<GarvoDex_BillRelationInfo> sources = new List<GarvoDex_BillRelationInfo>();
                    // sourceskxsj holds every loaded line. sources, used only in mode "1", holds
                    // one representative line per exact group.
                    List<GarvoDex_BillRelationInfo> sourceskxsj = new List<GarvoDex_BillRelationInfo>();
                    // After trimming the trailing comma, each element is one quoted ID. The bills
                    // are therefore queried one at a time and their lines appended in selection
                    // order.
                    string[] idlist = customers.Split(',');
                    foreach (var ll in idlist)
                    {
                        // ll is already a quoted and escaped literal, so it goes into the IN list
                        // as it is.
                        string sql = string.Format(" BillID in ({0}) ",ll);
                        var mlist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(sql);
                        // Within each bill the lines are ordered by SortV, so sourceskxsj runs in
                        // selection order and then by position inside each bill.
                        mlist = mlist.OrderBy(a => a.SortV).ToList();
                        sourceskxsj.AddRange(mlist);
                    }
                    // Blank ExtendField5 values are set to "0" on the loaded objects, so the
                    // equality tests below treat null and empty alike. These same objects are
                    // later inserted, so the "0" is what gets saved.
                    foreach (var ll in sourceskxsj)
                    {
                        if (string.IsNullOrEmpty(ll.ExtendField5))
                        {
                            ll.ExtendField5 = "0";
                        }
                    }
                    // Mode "0" does not combine lines. Every loaded line is copied into mlists as
                    // it is and counted in the totals, and each product name is checked once for a
                    // negative total amount across all selected bills.
                    if (regtype.Equals("0"))
                    {
                        string giftpros = "";
                        string proNos = "";
                        foreach (var c in sourceskxsj)
                        {
                            decimal giftnum = 0;
                            decimal giftamt = 0;
                            totalNum += c.ProductNum;
                            totalAmt += c.AmountInDuty;
                            // The line is counted and added before any of the skips below, so
                            // skipped lines still end up in the merged bill.
                            mlists.Add(c);
                            // Lines whose ExtendField5 is "1" never start a negative-amount check
                            // of their own, although they were already counted and added above.
                            if (c.ExtendField5 == "1")
                            {
                                continue;
                            }
                            // giftpros holds names already found to sum to zero, and proNos holds
                            // names already checked. Together they make sure each product name is
                            // summed at most once.
                            if (giftpros.Split(',').Contains(c.ProductName))//赠品中存在该商品则跳出
                            {
                                continue;
                            }
                            if (proNos.Split(',').Contains(c.ProductName))
                            {
                                continue;
                            }
                            // The sums cover every loaded line with this name across all selected
                            // bills, including lines whose ExtendField5 is "1".
                            var xss = sourceskxsj.Where(a =>a.ProductName == c.ProductName);
                            giftnum = xss.Sum(x => x.ProductNum);
                            giftamt = xss.Sum(x => x.AmountInDuty);

                            // Example: name A with amounts 20 and -30 sums to -10, so one
                            // "商品A金额为负" entry is added. The Contains test keeps the same name from
                            // being added twice.
                            if (giftamt < 0)
                            {
                                if (!error.Split(new[] { "\r\n" }, StringSplitOptions.None).Contains("商品" + c.ProductName + "金额为负，"))
                                    error += "商品" + c.ProductName + "金额为负，\r\n";
                            }

                            // A name whose quantity and amount both sum to zero goes into
                            // giftpros, and any other name goes into proNos. Either way, later
                            // lines with that name skip the check.
                            if (giftamt == 0 && giftnum == 0)
                            {

                                giftpros += c.ProductName + ",";
                                continue;
                            }
                            else
                            {
                                proNos += c.ProductName + ",";
                            }
                        }
                    }

                    // Mode "1" works in two passes. It first collapses lines that match on
                    // ProductName, ProductSku, PriceInDuty, ExtendField4, ExtendField5 and
                    // DutyPercent, then merges those groups again by the key the MProductPara
                    // switches choose, recomputing unit prices from the merged amounts.
                    if (regtype.Equals("1"))
                    {
                        foreach (var info in sourceskxsj)
                        {
                            if (string.IsNullOrEmpty(info.ExtendField5))
                            {
                                info.ExtendField5 = "0";
                            }
                            // If this line's exact group already has a representative in sources,
                            // the line is skipped. Only the first line of each group, in load
                            // order, survives.
                            var list1 = sources.Where(x => x.ProductName == info.ProductName && x.ProductSku == info.ProductSku && x.PriceInDuty == info.PriceInDuty && x.ExtendField4 == info.ExtendField4 && x.ExtendField5 == info.ExtendField5 && x.DutyPercent == info.DutyPercent);
                            if (list1.Count() > 0)
                            {
                                continue;
                            }
                            else
                            {
                                // The group's quantity is summed across all selected bills and
                                // written onto this first line. Its amounts are then rebuilt from
                                // its own unit prices rather than summed from the group.
                                var list2 = sourceskxsj.Where(x => x.ProductName == info.ProductName && x.ProductSku == info.ProductSku && x.PriceInDuty == info.PriceInDuty && x.ExtendField4 == info.ExtendField4 && x.ExtendField5 == info.ExtendField5 && x.DutyPercent == info.DutyPercent);
                                info.ProductNum = list2.Sum(x => x.ProductNum);
                                // Example: two lines at PriceInDuty 10 with quantities 2 and 3
                                // give ProductNum 5 and AmountInDuty 50. DutyNum is the
                                // tax-inclusive amount minus the tax-exclusive amount.
                                info.AmountNoDuty = info.PriceNoDuty * info.ProductNum;
                                info.AmountInDuty = info.PriceInDuty * info.ProductNum;
                                info.DutyNum = info.AmountInDuty - info.AmountNoDuty;
                                sources.Add(info);
                            }
                        }

                        // Groups whose quantities cancel to zero are dropped. Iterating from the
                        // end keeps each removal from shifting entries not yet visited.
                        for (var i = sources.Count - 1; i >= 0; i--)
                        {
                            if (sources[i].ProductNum == 0)
                                sources.Remove(sources[i]);
                        }
                        // This ordering, by descending BillID and then SortV, decides which
                        // representative the loop below meets first. That representative keeps its
                        // own SKU, extension fields and other values that are not part of the key.
                        sources = sources.OrderByDescending(a => a.BillID).ThenBy(b => b.SortV).ToList();
                        // Each of these strings records, comma-separated, one key variant for
                        // every line added to mlists; the variants are built at the end of the
                        // loop. The checks tied to exact MProductPara patterns look up the current
                        // line's key in the matching string.
                        string newxssplist = "";
                        string newxssplistP = "";
                        string newxssplistS = "";
                        string newxssplistD = "";
                        string newxssplistG1 = "";
                        string newxssplistG2 = "";
                        string newxssplisPS = "";
                        string newxssplisPD = "";
                        string newxssplisPG1 = "";
                        string newxssplisPG2 = "";
                        string newxssplisSD = "";
                        string newxssplisSG1 = "";
                        string newxssplisSG2 = "";
                        string newxssplisDG1 = "";
                        string newxssplisDG2 = "";
                        string newxssplisG1G2 = "";
                        string newxssplisPSD = "";
                        string newxssplisPSG1 = "";
                        string newxssplisPSG2 = "";
                        string newxssplisPDG1 = "";
                        string newxssplisPDG2 = "";
                        string newxssplisPG1G2 = "";
                        string newxssplisSDG1 = "";
                        string newxssplisSDG2 = "";
                        string newxssplisDG1G2 = "";
                        string newxssplisPSDG1 = "";
                        string newxssplisPSDG2 = "";
                        string newxssplisPSG1G2 = "";
                        string newxssplisPDG1G2 = "";
                        string newxssplisSDG1G2 = "";
                        string newxssplisPSDG1G2 = "";
                        // For each representative, the loop decides whether it starts a new merged
                        // line. If it does, it absorbs every representative that shares its key;
                        // if not, it is skipped because an earlier one already took it in.
                        foreach (var c in sources)
                        {
                            // The default is written into the shared parameter object, so it
                            // remains in effect wherever that object is used afterwards.
                            if (string.IsNullOrEmpty(parameter.MProductPara))
                            {
                                parameter.MProductPara = "1,0,0,0,0,0";// 商品合并参数，编码-规格型号-单价-税率-赠品-型号 默认0不检查 1检查
                            }
                            string[] mergePara = parameter.MProductPara.Split(',');
                            // Missing switches are appended as "0" one at a time, re-splitting
                            // after each step, so "1,1" becomes "1,1,0,0,0,0". A value with six or
                            // more parts is left untouched, and after the first pass none of these
                            // steps change anything.
                            if (mergePara.Length == 1)
                            {
                                parameter.MProductPara = parameter.MProductPara + ",0" ;//第二位规格
                            }
                            mergePara = parameter.MProductPara.Split(',');
                            if (mergePara.Length == 2)
                            {
                                parameter.MProductPara = parameter.MProductPara + ",0";//第三位单价
                            }
                            mergePara = parameter.MProductPara.Split(',');
                            if (mergePara.Length == 3)
                            {
                                parameter.MProductPara = parameter.MProductPara + ",0";//第四位税率
                            }
                            mergePara = parameter.MProductPara.Split(',');
                            if (mergePara.Length == 4)
                            {
                                parameter.MProductPara = parameter.MProductPara + ",0";//第五位赠品
                            }
                            mergePara = parameter.MProductPara.Split(',');
                            if (mergePara.Length == 5)
                            {
                                parameter.MProductPara = parameter.MProductPara + ",0";//第六位型号
                            }
                            // mergePara is re-split after padding, so the positional checks below
                            // read the padded value whenever the original had fewer than six
                            // parts.
                            mergePara = parameter.MProductPara.Split(',');
                            // These checks compare the whole switch string with fixed patterns. A
                            // value with spaces or extra parts matches none of them, and only the
                            // generic filtering further down applies to it.
                            if (parameter.MProductPara.Equals("1,0,0,0,0,0"))
                            {
                                //商品编码 不管规格 数量 单价 税率 赠品
                                if (newxssplist.Split(',').Contains(c.ProductName + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            // For this pattern the key built for the lookup is the name, then
                            // ExtendField5 with blank as "0", then a "+" or "-" taken from the
                            // sign of ProductNum.
                            if (parameter.MProductPara.Equals("1,0,0,0,1,0"))
                            {
                                //商品编码+赠品   不考虑规格 单价 数量 税率
                                if (newxssplistG1.Split(',').Contains(c.ProductName + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,0,0,0,1"))
                            {
                                //商品编码+型号   不考虑规格 单价 数量 税率
                                if (newxssplistG2.Split(',').Contains(c.ProductName + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField5)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,0,0,1,1"))
                            {
                                //商品编码+赠品标识+型号   不考虑规格 单价 数量 税率
                                if (newxssplisG1G2.Split(',').Contains(c.ProductName + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            // Key variants that include a price use the text form of PriceInDuty
                            // and carry no sign mark.
                            if (parameter.MProductPara.Equals("1,0,1,0,0,0"))
                            {
                                //商品编码+单价   不考虑规格 数量 税率
                                if (newxssplistS.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString()))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,1,0,1,0"))
                            {
                                // 商品编码+单价+赠品标识  不考虑规格 数量 税率
                                if (newxssplisSG1.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,1,0,0,1"))
                            {
                                // 商品编码+单价+型号  不考虑规格  数量 税率
                                if (newxssplisSG2.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,1,0,1,1"))
                            {
                                // 编码+单价+赠品+型号  不考虑规格 数量 税率
                                if (newxssplisSG2.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            // For this pattern the key is the name, the text of DutyPercent and a
                            // sign mark taken from ProductNum.
                            if (parameter.MProductPara.Equals("1,0,0,1,0,0"))
                            {
                                // 商品编码+税率  不考虑规格 数量 单价
                                if (newxssplistD.Split(',').Contains(c.ProductName + "-" + c.DutyPercent.ToString() + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,0,1,1,0"))
                            {
                                //商品编码+税率+赠品 不考虑规格 数量 单价
                                if (newxssplisDG1.Split(',').Contains(c.ProductName + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,0,1,0,1"))
                            {
                                //商品编码+税率+型号 不考虑规格 数量 单价
                                if (newxssplisDG2.Split(',').Contains(c.ProductName + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,0,1,1,1"))
                            {
                                //商品编码+税率+赠品标识+型号 不考虑规格 数量 单价
                                if (newxssplisDG1G2.Split(',').Contains(c.ProductName + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }

                            if (parameter.MProductPara.Equals("1,0,1,1,0,0,"))
                            {
                                // 商品编码+单价+税率  不考虑规格 数量
                                if (newxssplisSD.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString()))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,1,1,1,0"))
                            {
                                // 商品编码+单价+税率+赠品标识  不考虑规格 数量
                                if (newxssplisSDG1.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,1,1,0,1"))
                            {
                                // 商品编码+单价+税率+型号  不考虑规格 数量
                                if (newxssplisSDG2.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,0,1,1,1,1"))
                            {
                                // 商品编码+单价+赠品标识+型号  不考虑规格 数量 税率
                                if (newxssplisSDG1G2.Split(',').Contains(c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            // For this pattern the key is the name, ProductSku and a sign mark
                            // taken from ProductNum.
                            if (parameter.MProductPara.Equals("1,1,0,0,0,0"))
                            {
                                //商品编码+规格型号 不考虑数量 单价 税率 赠品
                                if (newxssplistP.Split(',').Contains(c.ProductName + "-" + c.ProductSku + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,0,0,1,0"))
                            {
                                //商品编码+规格+赠品
                                if (newxssplisPG1.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,0,0,0,1"))
                            {
                                //商品编码+规格+型号
                                if (newxssplisPG2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,0,0,1,1"))
                            {
                                //商品编码+规格+赠品+型号
                                if (newxssplisPG1G2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }

                            // For this pattern the key is the name, ProductSku and the text of
                            // PriceInDuty, with no sign mark.
                            if (parameter.MProductPara.Equals("1,1,1,0,0,0"))
                            {
                                //商品编码+规格+单价
                                if (newxssplisPS.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString()))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,1,0,1,0"))
                            {
                                //商品编码+规格+单价+赠品
                                if (newxssplisPSG1.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,1,0,0,1"))
                            {
                                //商品编码+规格+单价+型号
                                if (newxssplisPSG2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,1,0,1,1"))
                            {
                                //商品编码+规格+单价+赠品+型号
                                if (newxssplisPSG1G2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }

                            if (parameter.MProductPara.Equals("1,1,0,1,0,0"))
                            {
                                //商品编码+规格+税率
                                if (newxssplisPD.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,0,1,1,0"))
                            {
                                //商品编码+规格+税率+赠品
                                if (newxssplisPDG1.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5))
                                    + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,0,1,0,1"))
                            {
                                //商品编码+规格+税率+型号
                                if (newxssplisPDG2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))
                                    + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,0,1,1,1"))
                            {
                                //商品编码+规格+税率+赠品+型号
                                if (newxssplisPDG1G2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))
                                    + (c.ProductNum > 0 ? "+" : "-")))
                                {
                                    continue;
                                }
                            }
                            // For this pattern the key is the name, ProductSku, price text and
                            // tax-rate text, with no sign mark.
                            if (parameter.MProductPara.Equals("1,1,1,1,0,0"))
                            {
                                //商品编码+规格+单价+税率
                                if (newxssplisPSD.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString()))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,1,1,1,0"))
                            {
                                //商品编码+规格+单价+税率+赠品
                                if (newxssplisPSDG1.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5))))
                                {
                                    continue;
                                }
                            }
                            if (parameter.MProductPara.Equals("1,1,1,1,0,1"))
                            {
                                //商品编码+规格+单价+税率+型号
                                if (newxssplisPSDG2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            // This is the pattern with every switch on. Its key combines all six
                            // attributes, with blank extension fields written as "0".
                            if (parameter.MProductPara.Equals("1,1,1,1,1,1"))
                            {
                                //商品编码+规格+单价+税率+赠品+型号
                                if (newxssplisPSDG1G2.Split(',').Contains(c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))))
                                {
                                    continue;
                                }
                            }
                            // The generic duplicate test always requires the same ProductName,
                            // whatever the first switch holds, and adds one equality for each
                            // later switch set to "1". Blank ExtendField5 and ExtendField4 compare
                            // as "0". With "1,1,0,1,0,0" the key is name, SKU and tax rate.
                            var matchxss = mlists.Where(o => o.ProductName == c.ProductName);
                            if (mergePara.Length > 1 && mergePara[1] == "1")
                            {
                                // ToList evaluates each filter at once against mlists as it stands
                                // now, so later additions to mlists do not change this result.
                                matchxss = matchxss.Where(o => o.ProductSku == c.ProductSku).ToList();
                            }
                            if (mergePara.Length > 2 && mergePara[2] == "1")
                            {
                                matchxss = matchxss.Where(o => o.PriceInDuty == c.PriceInDuty).ToList();
                            }
                            if (mergePara.Length > 3 && mergePara[3] == "1")
                            {
                                matchxss = matchxss.Where(o => o.DutyPercent == c.DutyPercent).ToList();
                            }
                            if (mergePara.Length > 4 && mergePara[4] == "1")
                            {
                                matchxss = matchxss.Where(o => (string.IsNullOrEmpty(o.ExtendField5) ? "0" : o.ExtendField5) == (string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)).ToList();
                            }
                            if (mergePara.Length > 5 && mergePara[5] == "1")
                            {
                                matchxss = matchxss.Where(o => (string.IsNullOrEmpty(o.ExtendField4) ? "0" : o.ExtendField4) == (string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)).ToList();
                            }
                            
                            // In mode "1", mlists only holds lines added earlier in this loop. A
                            // match means this key has already been merged, so the representative
                            // is skipped.
                            if (matchxss.Count() > 0)
                            {
                                continue;
                            }

                            // The same key is looked up in newmlists, so a key whose merge came
                            // out as zero quantity and zero amount is not merged again by a later
                            // representative.
                            var xsslist = newmlists.Where(a => a.ProductName == c.ProductName);
                            if (mergePara.Length > 1 && mergePara[1] == "1")
                            {
                                xsslist = xsslist.ToList().Where(a => a.ProductSku == c.ProductSku);
                            }
                            if (mergePara.Length > 2 && mergePara[2] == "1")
                            {
                                xsslist = xsslist.ToList().Where(a => a.PriceInDuty == c.PriceInDuty);
                            }
                            if (mergePara.Length > 3 && mergePara[3] == "1")
                            {
                                xsslist = xsslist.ToList().Where(a => a.DutyPercent == c.DutyPercent);
                            }
                            if (mergePara.Length > 4 && mergePara[4] == "1")
                            {
                                xsslist = xsslist.ToList().Where(a => (string.IsNullOrEmpty(a.ExtendField5) ? "0" : a.ExtendField5) == (string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5));
                            }
                            if (mergePara.Length > 5 && mergePara[5] == "1")
                            {
                                xsslist = xsslist.ToList().Where(a => (string.IsNullOrEmpty(a.ExtendField4) ? "0" : a.ExtendField4) == (string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4));
                            }
                            if (xsslist.ToList().Count() > 0)
                            {
                                continue;
                            }
                            // list1 gathers every representative in sources that shares the key,
                            // including c itself. Its sums become the merged line's figures.
                            var list1 = sources.Where(p => p.ProductName == c.ProductName);
                            if(mergePara.Length > 1 && mergePara[1] == "1")
                            {
                                list1 = list1.ToList().Where(p => p.ProductSku == c.ProductSku);
                            }
                            if (mergePara.Length > 2 && mergePara[2] == "1")
                            {
                                list1 = list1.ToList().Where(p => p.PriceInDuty == c.PriceInDuty);
                            }
                            if (mergePara.Length > 3 && mergePara[3] == "1")
                            {
                                list1 = list1.ToList().Where(p => p.DutyPercent == c.DutyPercent);
                            }
                            if (mergePara.Length > 4 && mergePara[4] == "1")
                            {
                                list1 = list1.ToList().Where(p => (string.IsNullOrEmpty(p.ExtendField5) ? "0" : p.ExtendField5) == (string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5));
                            }
                            if (mergePara.Length > 5 && mergePara[5] == "1")
                            {
                                list1 = list1.ToList().Where(p => (string.IsNullOrEmpty(p.ExtendField4) ? "0" : p.ExtendField4) == (string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4));
                            }


                            // Example with the default switches: A at price 10, quantity 2 (amount
                            // 20) and A at price 12, quantity 1 (amount 12) are separate groups.
                            // Whichever comes first gets ProductNum 3 and AmountInDuty 32, so
                            // PriceInDuty becomes 32/3, about 10.67. The other is skipped later
                            // because A is already in mlists.
                            c.ProductNum = list1.Sum(x => x.ProductNum);
                            // Amounts are rounded to two decimal places with midpoints away from
                            // zero, so 10.005 becomes 10.01 and -10.005 becomes -10.01.
                            c.AmountInDuty = Math.Round(list1.Sum(x => x.AmountInDuty), 2, MidpointRounding.AwayFromZero);
                            c.AmountNoDuty = Math.Round(list1.Sum(x => x.AmountNoDuty), 2, MidpointRounding.AwayFromZero);
                            // A key that nets to zero quantity and zero amount is not emitted. It
                            // is kept in newmlists so that later representatives with the same key
                            // are skipped as well.
                            if (c.AmountInDuty == 0 && c.ProductNum == 0)
                            {
                                newmlists.Add(c);
                                continue;
                            }
                            // Unit prices are worked back from the merged totals unless the price
                            // switch is on, in which case the shared unit price is kept. Otherwise
                            // a zero quantity with a non-zero amount gets price 0 here.
                            if (mergePara.Length > 2 && mergePara[2] == "1")
                            {
                                // 单价相同的明细保持原单价
                            }
                            else if (c.ProductNum != 0)
                            {
                                c.PriceInDuty = c.AmountInDuty / c.ProductNum;
                                c.PriceNoDuty = c.AmountNoDuty / c.ProductNum;

                            }
                            else
                            {
                                c.PriceInDuty = 0;
                                c.PriceNoDuty = 0;
                            }
                            // DutyNum is derived rather than summed: it is set to the rounded
                            // tax-inclusive amount minus the rounded tax-exclusive amount.
                            c.DutyNum = c.AmountInDuty - c.AmountNoDuty;
                            // Each of these blocks rewrites an existing "金额为负" entry for this
                            // product into a message that names the fields of the active switch
                            // pattern. A block changes nothing when error holds no entry
                            // containing the product name.
                            if (parameter.MProductPara.Equals("1,0,0,0,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,0,0,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,0,0,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "赠品型号不一致，");
                            }


                            if (parameter.MProductPara.Equals("1,0,1,0,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,1,0,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,1,0,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,1,0,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、赠品、型号不一致，");
                            }

                            if (parameter.MProductPara.Equals("1,0,0,1,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "税率不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,0,1,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "税率、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,0,1,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "税率、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,0,1,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "税率、赠品、型号不一致，");
                            }

                            if (parameter.MProductPara.Equals("1,0,1,1,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、税率不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,1,1,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、税率、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,1,1,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、税率、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,0,1,1,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "价格、税率、赠品、型号不一致，");
                            }

                            if (parameter.MProductPara.Equals("1,1,1,0,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,1,0,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,1,0,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,1,0,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、赠品、型号不一致，");
                            }


                            if (parameter.MProductPara.Equals("1,1,0,0,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,0,0,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,0,0,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,0,0,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、赠品、型号不一致，");
                            }

                            if (parameter.MProductPara.Equals("1,1,0,1,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、税率不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,0,1,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、税率、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,0,1,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、税率、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,0,1,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、税率、赠品、型号不一致，");
                            }

                            if (parameter.MProductPara.Equals("1,1,1,1,0,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、税率不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,1,1,1,0"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、税率、赠品不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,1,1,0,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、税率、型号不一致，");
                            }
                            if (parameter.MProductPara.Equals("1,1,1,1,1,1"))
                            {
                                if (error.Contains(c.ProductName))
                                    error = error.Replace("商品" + c.ProductName + "金额为负，", "商品" + c.ProductName + "规格、价格、税率、赠品、型号不一致，");
                            }

                            // Example: quantity -1 with amount 5 becomes quantity 1. The price
                            // computed above was -5, but the insert loop later recomputes it as 5
                            // / 1 = 5.
                            if (c.ProductNum <= 0 && c.AmountInDuty > 0)
                            {
                                c.ProductNum = 1;//红冲明细合并为负数时，合并后为正数的问题
                            }
                            // These appends record this line's key in every variant, using the
                            // merged price, so the exact-pattern checks above can look it up for
                            // later representatives.
                            newxssplist = newxssplist + c.ProductName + ",";
                            newxssplistP = newxssplistP + c.ProductName + "-" + c.ProductSku + ",";
                            newxssplistS = newxssplistS + c.ProductName + "-" + c.PriceInDuty.ToString() + ",";
                            newxssplistD = newxssplistD + c.ProductName + "-" + c.DutyPercent.ToString() + ",";
                            newxssplistG1 = newxssplistG1 + c.ProductName + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplistG2 = newxssplistG2 + c.ProductName + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisPS = newxssplisPS + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + ",";
                            newxssplisPD = newxssplisPD + c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + ",";
                            newxssplisPG1 = newxssplisPG1 + c.ProductName + "-" + c.ProductSku + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisPG2 = newxssplisPG2 + c.ProductName + "-" + c.ProductSku + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisSD = newxssplisSD + c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + ",";
                            newxssplisSG1 = newxssplisSG1 + c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisSG2 = newxssplisSG2 + c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisG1G2 = newxssplisG1G2 + c.ProductName + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisDG1 = newxssplisDG1 + c.ProductName + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisDG2 = newxssplisDG2 + c.ProductName + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisDG1G2 = newxssplisDG1G2 + c.ProductName + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisPSD = newxssplisPSD + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + ",";
                            newxssplisPSG1 = newxssplisPSG1 + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisPSG2 = newxssplisPSG2 + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisPSDG1G2 = newxssplisPSDG1G2 + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisPSDG1 = newxssplisPSDG1 + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisPSDG2 = newxssplisPSDG2 + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisPSG1G2 = newxssplisPSG1G2 + c.ProductName + "-" + c.ProductSku + "-" + c.PriceInDuty.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))  + ",";
                            newxssplisPDG1 = newxssplisPDG1 + c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisPDG2 = newxssplisPDG2 + c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisPDG1G2 = newxssplisPDG1G2 + c.ProductName + "-" + c.ProductSku + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))  + ",";
                            newxssplisPG1G2 = newxssplisPG1G2 + c.ProductName + "-" + c.ProductSku + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4)) + ",";
                            newxssplisSDG1 = newxssplisSDG1 + c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + ",";
                            newxssplisSDG2 = newxssplisSDG2 + c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))  + ",";
                            newxssplisSDG1G2 = newxssplisSDG1G2 + c.ProductName + "-" + c.PriceInDuty.ToString() + "-" + c.DutyPercent.ToString() + "-" + ((string.IsNullOrEmpty(c.ExtendField5) ? "0" : c.ExtendField5)) + "-" + ((string.IsNullOrEmpty(c.ExtendField4) ? "0" : c.ExtendField4))+ ",";
                            // Adding c here is what makes later representatives with the same key
                            // match it in mlists and be skipped.
                            mlists.Add(c);
                        }

                        // In mode "1" the totals come only from the merged lines, counted after
                        // the quantity adjustment above.
                        foreach (var m in mlists)
                        {
                            totalNum += m.ProductNum;
                            totalAmt += m.AmountInDuty;
                        }
                    }
                    // Both modes can stop here. The message lists every collected product entry,
                    // and nothing has been written yet.
                    if (!string.IsNullOrEmpty(error))
                    {
                        MessageDxUtil.ShowError(kptitle+":" + error + "不支持合并！");
                        return;
                    }
                }

                // The merged header copies customer, status, type and related fields from the
                // first selected bill, so selection order decides whose details are used.
                string editID = ids[0];
                var source = BLLFactory<GarvoDex_Bill>.Instance.FindByID(editID);
                Random r = new Random();
                GarvoDex_BillInfo merage = new GarvoDex_BillInfo();
                merage.ID = GenerateId();
                // A new Random on each call gives a suffix from 0 to 999. For a SaleNo of " S001 "
                // the result looks like "H-S001-M427".
                merage.SaleNo = "H-" + source.SaleNo.Trim() + "-M" + r.Next(1000).ToString();
                merage.Status = source.Status;
                merage.Type = source.Type;
                merage.BtypeId = source.BtypeId;
                merage.CustomerName = source.CustomerName;
                merage.CustomerDutyNo = source.CustomerDutyNo;
                merage.CustomerInfo = source.CustomerInfo;
                merage.CustomerTelephone = source.CustomerTelephone;
                merage.CustomerBankName = source.CustomerBankName;
                merage.CustomerBank = source.CustomerBank;
                merage.Payee = source.Payee;
                merage.Reviewer = source.Reviewer;
                merage.ExtendField1 = source.ExtendField1;
                // The totals are stored as text through ToString, so they carry whatever scale the
                // summed decimals have.
                merage.ExtendField2 = totalNum.ToString();
                merage.ExtendField3 = totalAmt.ToString();
                merage.ExtendField4 = kpids;
                merage.ExtendField5 = ExtendField5Single;
                merage.ExtendField9 = Jkxkzstr;
                merage.ExtendField10 = Jkedstr;
                merage.ExtendField13 = source.ExtendField13;
                merage.CreateTime = DateTime.Now;
                merage.ExtendField14 = Portal.gc.UserName;
                // The header is inserted first, and each line below takes merage.ID as its BillID.
                BLLFactory<GarvoDex_Bill>.Instance.Insert(merage);
                // Lines are numbered 1, 2, 3 and so on in mlists order, given new IDs and attached
                // to the new bill. The loaded objects are reused, so all their other fields,
                // including the normalised ExtendField5, are written as they stand.
                int sortIndex = 0;
                foreach (var m in mlists)
                {
                    sortIndex++;
                    m.ID = GenerateId();
                    m.BillID = merage.ID;
                    // Unit prices are recomputed from the stored amounts and quantity. This also
                    // fixes the price sign on a line whose quantity was forced to 1 above.
                    if (m.ProductNum != 0)
                    {
                        m.PriceInDuty = m.AmountInDuty / m.ProductNum;
                        m.PriceNoDuty = m.AmountNoDuty / m.ProductNum;
                    }
                    m.SortV = sortIndex;
                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(m);

                }

                // Source bills get Status 100 only after the header and all lines have been
                // inserted. Their IDs are quote-escaped the same way as in the queries above.
                for (int i = 0; i < ids.Count; i++)
                {
                    string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (ids[i] ?? "").Replace("'", "''"));
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);

                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the text log before any dialog is shown.
                LogTextHelper.Error(ex);
                // When the message contains the database's Chinese string-truncation text, it is
                // replaced with a shorter note that some value is longer than allowed. In every
                // case a second dialog then reports that the merge failed.
                if(ex.Message.Contains("将截断字符串或二进制数据"))
                    MessageDxUtil.ShowError("数据字符数超过允许保存的最大值");
                else
                    MessageDxUtil.ShowError(ex.Message);
                MessageDxUtil.ShowError(kptitle+"合并失败");
            }

        }


        #endregion
    }
}
