/*
 * Merges the selected grid rows into one new bill. It reads each row's bill ID and header fields
 * from winGridView1 and loads the detail lines of those bills. Merge mode "0" copies every line as
 * it is, while mode "1" combines lines in two passes: first by an exact key, then by the product
 * name plus whichever fields the six flags in MProductPara switch on. Negative or conflicting
 * product groups are gathered into one message, and if any exist the merge stops before anything
 * is written. Otherwise a new header copied from the first selected bill is inserted, the merged
 * lines are inserted under it with fresh IDs and a running SortV, and every source bill is set to
 * Status 100.
 */
using System; 
using System.Collections.Generic; 
using System.Data; 
using System.Linq; 
using System.Windows.Forms; 
using DevExpress.XtraGrid.Columns; 
using DevExpress.XtraGrid.Views.Grid; 
using GarvoDex.KP; 
using WHC.Framework.Commons; 
using WHC.Framework.BaseUI; 
using Updater.Core; 
using GarvoDex.BillingAssistant.UI.Settings; 
using GarvoDex.BillingAssistant.UI.KpBill; 
using GarvoDex.BillingAssistant.Entity; 
using WHC.Framework.ControlUtil; 
using GarvoDex.BillingAssistant.BLL; 
using Newtonsoft.Json; 
using System.Dynamic; 

namespace GarvoDex.BillingAssistant.UI.KpBill { 
	/// <summary> 
	/// 开票主界面 
	/// </summary> 
	public partial class FrmBill01 : BaseDock, IDelay { 
		#region 合并开票 
		/// <summary>
		/// list holds grid row handles, and their order decides which bill counts as first, whose
		/// header is copied and whose lines lead. kptitle prefixes the error messages. parameter
		/// supplies MergePara (the merge mode) and MProductPara (the mode "1" grouping flags).
		/// MProductPara is padded in place, so the caller's object sees the change. An empty list
		/// reaches id[0] further down, which throws, and the catch turns that into an error
		/// message.
		/// </summary>
		private void MergeFp(GlobalParameter parameter, string kptitle,List<int> list) {
            try { 
				//首先确定合并模式 
				string mode = parameter.MergePara; 
				// A missing MergePara falls back to mode "0". A value other than "0" or "1"
				// matches neither branch below, so infoF stays empty, both totals stay zero, and
				// the header is still inserted and the source bills are updated.
				if(string.IsNullOrEmpty(mode)) { 
					mode = "0";
				} 
				// billIds becomes a comma list of quoted IDs, and each entry is queried on its own
				// further down.
				string billIds = "";
				List<string> userNames = new List<string>(); 
				List<string> types = new List<string>(); 
				List<string> id = new List<string>(); 
				List<string> bigType = new List<string> (); 
				List<string> no = new List<string>(); 
				List<string> significance = new List<string>(); 
				// ID and Type are added for every selected row. ExtendField5, ExtendField9 and
				// ExtendField10 are kept only when non-empty, so those lists can be shorter than
				// id.
				foreach(int ia in list) { 
					string item = winGridView1.GridView1.GetRowCellDisplayText(ia, "ID"); 
					id.Add(item); 
					string uname = winGridView1.GridView1.GetRowCellDisplayText(ia, "CustomerName"); 
					userNames.Add(uname); 
					string bt = winGridView1.GridView1.GetRowCellDisplayText(ia, "Type"); 
					string big = winGridView1.GridView1.GetRowCellDisplayText(ia, "ExtendField5"); 
					if(!string.IsNullOrEmpty(big)) { 
						bigType.Add(big);
					} 
					string sig = winGridView1.GridView1.GetRowCellDisplayText(ia, "ExtendField10"); 
					if(!string.IsNullOrEmpty(sig)) { 
						significance.Add(sig);
					}
					string um = winGridView1.GridView1.GetRowCellDisplayText(ia, "ExtendField9"); 
					if(!string.IsNullOrEmpty(um)) { 
						no.Add(um);
					} 
					types.Add(bt);
				}
				decimal totalProductNum = 0; decimal totalAmount = 0; 
				// max holds the first non-empty ExtendField5 among the selected rows in selection
				// order, not a largest value. It becomes the new bill's ExtendField5.
				string max = bigType.Count>0? bigType.FirstOrDefault() : "";
				// ExtendField9 and ExtendField10 values are de-duplicated and joined with commas.
				// For example, rows with "A", "B", "A" give "A,B", and no values give an empty
				// field.
				string um2 = no.Count>0? string.Join(",", no.Distinct().ToList()) : ""; 
				string sig2 = significance.Count>0? string.Join(",", significance.Distinct().ToList()) : ""; 
				// kpinf lists the source bill IDs after an "H," prefix, so IDs x and y give
				// "H,x,y". It is saved in the new bill's ExtendField4.
				string kpinf = string.Join(",", id.ToArray()); 
				//这里要追加种类 
				kpinf = "H,"+kpinf.Trim(); 
				// infoF collects the lines that will be inserted under the new bill. infoH
				// collects mode "1" groups whose quantity and amount both net to zero, so the rest
				// of such a group is skipped.
				List<GarvoDex_BillRelationInfo> infoF = new List<GarvoDex_BillRelationInfo>(); 
				List<GarvoDex_BillRelationInfo> infoH = new List<GarvoDex_BillRelationInfo>(); 
				// Single quotes inside an ID are doubled before the ID is wrapped in quotes, so
				// a'b becomes 'a''b' in the SQL text. The trailing comma is trimmed inside the
				// block below.
				for(int i = 0; i<id.Count; i++) { 
					billIds+="'"+id[i].Replace("'", "''")+"',";
				} 
				// With a single bill selected, its lines are grouped by ProductCode, and the merge
				// is refused if any group's summed quantity or tax-inclusive amount is negative.
				// For example, lines of 5 and -7 units for one code sum to -2 and stop here.
				// Merges of several bills skip this check and rely on the per-mode checks below.
				if(list.Count==1) { 
					string strWhere = string.Format(" BillID='{0}'", id[0].Replace("'", "''")); 
					 var infos = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere); 
					var infoG = infos.GroupBy(a=>a.ProductCode).Select(b=>new { Key = b.Key,ProductNum = b.Sum(o=>o.ProductNum),Amount = b.Sum(o=>o.AmountInDuty)}).ToList(); 
					var infoGs = infoG.Where(o=>o.ProductNum<0||o.Amount<0); 
					foreach(var i in infoGs) { 
						if(i.ProductNum<0||i.Amount<0) { 
							MessageDxUtil.ShowError(kptitle+"明细商品编码："+i.Key+"合计为负数，不支持合并！"); 
							return;
						} 
					} 
				} 
				// billIds is empty only when no row was selected. In that case this block is
				// skipped, and id[0] below throws into the catch.
				if(!string.IsNullOrEmpty(billIds)) { 
					string ptps = ""; 
					billIds = billIds.TrimEnd(','); 
					List<GarvoDex_BillRelationInfo> cy = new List<GarvoDex_BillRelationInfo>(); 
					List<GarvoDex_BillRelationInfo> huis = new List<GarvoDex_BillRelationInfo>(); 
					// Each split entry is one quoted ID, so one query runs per bill, in the form
					// BillID in ('x').
					var bill = billIds.Split(','); 
					foreach(var billId in bill) { 
						string strWhere = string.Format(" BillID in ({0}) ", billId);
						var tempInfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere); 
						// Lines are sorted by SortV within each bill, and the bills are appended
						// in selection order. Mode "0" inserts the lines in exactly this order.
						tempInfo = tempInfo.OrderBy(a=>a.SortV).ToList(); 
						huis.AddRange(tempInfo); 
					} 
					// A blank ExtendField5 is set to "0" so the equality tests below treat blank
					// and "0" alike. This changes the loaded entity objects, and those same
					// objects are the ones inserted later.
					foreach(var item in huis) { 
						if(string.IsNullOrEmpty(item.ExtendField5)) { 
							item.ExtendField5 = "0";
						} 
					} 
					if(mode.Equals("0")) { 
						#region 默认模式 
						string strName = ""; 
						string strName1 = ""; 
						// Every loaded line is added to infoF and to the totals before any check
						// runs, so the rest of this loop only validates and never drops a line.
						foreach(var aa2 in huis) { 
							decimal ProductNum1 = 0; 
							decimal AmountInDuty1 = 0; 
							totalProductNum+=aa2.ProductNum; 
							totalAmount+=aa2.AmountInDuty; 
							infoF.Add(aa2); 
							// Lines whose ExtendField5 is "1" are left out of the negative-amount
							// check.
							if(aa2.ExtendField5=="1") { } else { 
								// strName collects names whose group nets to zero quantity and
								// zero amount, and strName1 collects every other checked name. A
								// name found in either string has already been summed, so its
								// later lines skip the sum.
								if(strName.Split(',').Contains(aa2.ProductName)) { continue; } 
								if(strName1.Split(',').Contains(aa2.ProductName)) { continue; } 
								// The sum covers every line with this ProductName across all
								// selected bills, including lines whose ExtendField5 is "1". For
								// example, amounts 30 and -50 give AmountInDuty1 = -20, which is
								// reported.
								var infoGroup = huis.Where(a=>a.ProductName==aa2.ProductName); 
								ProductNum1 = infoGroup.Sum(x=>x.ProductNum); 
								AmountInDuty1 = infoGroup.Sum(x=>x.AmountInDuty); 
							// ptps is split on line breaks and compared entry by entry, so each
							// product name is reported only once.
							if(AmountInDuty1<0) {
						    if(!ptps.Split(new[] { "\r\n" }, StringSplitOptions.None).Contains("商品"+aa2.ProductName+"金额为负，"))ptps+="商品"+aa2.ProductName+"金额为负，\r\n";} 
								if(AmountInDuty1==0&&ProductNum1==0) { 
									strName+=aa2.ProductName+","; 
								} else strName1+=aa2.ProductName+","; 
							} 
						} 
						#endregion 
					}
					// Mode "1", first pass: the first line of each exact key (name, SKU,
					// tax-inclusive price, ExtendField4, ExtendField5, duty rate) becomes that
					// key's representative in cy. Later lines with the same key find it in cy and
					// are skipped.
					if(mode.Equals("1")) { 
						foreach(var info in huis) { 
							if(string.IsNullOrEmpty(info.ExtendField5)) { 
								info.ExtendField5 = "0";
							} 
							var product = cy.Where(x=>x.ProductName==info.ProductName&&x.ProductSku==info.ProductSku&&x.PriceInDuty==info.PriceInDuty&&x.ExtendField4==info.ExtendField4&&x.ExtendField5==info.ExtendField5&&x.DutyPercent==info.DutyPercent); 
							if(product.Count()==0) { 
								// The Sum is fully evaluated before it is assigned, so the
								// representative's own original quantity is counted once along
								// with every other line sharing the key, across all selected
								// bills.
								var pnums = huis.Where(x=>x.ProductName==info.ProductName&&x.ProductSku==info.ProductSku&&x.PriceInDuty==info.PriceInDuty&&x.ExtendField4==info.ExtendField4&&x.ExtendField5==info.ExtendField5&&x.DutyPercent==info.DutyPercent); 
								info.ProductNum = pnums.Sum(x=>x.ProductNum); 
								// Amounts are rebuilt from the unit prices, not summed. For
								// example, lines of 2 and 3 units at a tax-inclusive price of 10
								// give ProductNum 5 and AmountInDuty 50. DutyNum is the
								// tax-inclusive amount minus the tax-exclusive amount.
								info.AmountNoDuty = info.PriceNoDuty *info.ProductNum; 
								info.AmountInDuty = info.PriceInDuty * info.ProductNum;
								info.DutyNum = info.AmountInDuty - info.AmountNoDuty; 
								cy.Add(info); 
							} 
						} 
						// Representatives whose quantity nets to zero, such as +2 and -2 of the
						// same key, are dropped. Walking backwards keeps the indexes that are
						// still to be visited valid while items are removed.
						for(int b = cy.Count - 1; b>=0; b--) { 
							if(cy[b].ProductNum == 0) cy.Remove(cy[b]);
						} 
						// Sorting by BillID descending, then by SortV, decides which
						// representative of a wider group is visited first in the second pass.
						// That representative keeps its SKU, fields and position for the merged
						// line.
						cy = cy.OrderByDescending(a=>a.BillID).ThenBy(b=>b.SortV).ToList(); 
						// Each string collects comma-terminated keys of the lines already emitted,
						// one string per combination of the optional flags. The checks below pick
						// the string that matches the exact MProductPara value.
						string strName = ""; 
						string strNameSku = ""; 
						string strNamePrice = ""; 
						string strNameDuty = ""; 
						string strNameGift = ""; 
						string strNameModel = ""; 
						string strNameSkuPrice = ""; 
						string strNameSkuDuty = ""; 
						string strNameSkuGift = ""; 
						string strNameSkuModel = ""; 
						string strNamePriceDuty = ""; 
						string strNamePriceGift = ""; 
						string strNamePriceModel = ""; 
						string strNamePriceGiftModel = ""; 
						string strNameDutyGift = ""; 
						string strNameDutyModel = ""; 
						string strNameGiftModel = ""; 
						string strNameDutyGiftModel = ""; 
						string strNameSkuPriceDuty = ""; 
						string strNameSkuPriceGift = ""; 
						string strNameSkuPriceModel = ""; 
						string strNameSkuDutyGift = ""; 
						string strNameSkuDutyModel = ""; 
						string strNameSkuDutyGiftModel = ""; 
						string strNameSkuGiftModel = ""; 
						string strNamePriceDutyGift = ""; 
						string strNamePriceDutyModel = ""; 
						string strNamePriceDutyGiftModel = ""; 
						string strNameSkuPriceDutyGift = ""; 
						string strNameSkuPriceDutyModel = ""; 
						string strNameAll = ""; 
						string strNameSkuPriceGiftModel = ""; 
						foreach(var item in cy) { 
							// MProductPara defaults to "1,0,0,0,0,0" and is padded with ",0" until
							// it has six fields, so "1,1" becomes "1,1,0,0,0,0". Fields 1 to 5
							// switch on ProductSku, PriceInDuty, DutyPercent, ExtendField5 and
							// ExtendField4 as grouping keys. A value that already has six or more
							// fields is left as it is.
							if(string.IsNullOrEmpty(parameter.MProductPara)) { parameter.MProductPara = "1,0,0,0,0,0";} 
							var check = parameter.MProductPara.Split(','); 
							if(check.Length == 1) { 
								parameter.MProductPara+=",0";
							} 
							check = parameter.MProductPara.Split(','); 
							if(check.Length == 2) { 
								parameter.MProductPara+=",0";
							} 
							check = parameter.MProductPara.Split(','); 
							if(check.Length == 3) { 
								parameter.MProductPara+=",0";
							} 
							check = parameter.MProductPara.Split(','); 
							if(check.Length == 4) { 
								parameter.MProductPara+=",0";
							} 
							check = parameter.MProductPara.Split(','); 
							if(check.Length == 5) { 
								parameter.MProductPara+=",0";
							} 
							check = parameter.MProductPara.Split(','); 
							// Only the exact six-field values listed here are tested against the
							// collected key strings. Any other value, such as one whose first
							// field is not "1", skips these tests and relies on the infoF and
							// infoH lookups that follow.
							if(parameter.MProductPara.Equals("1,0,0,0,0,0")) { 
								if(strName.Split(',').Contains(item.ProductName+(item.ProductNum>0? "+" : "-"))) { continue; }
							}
							if(parameter.MProductPara.Equals("1,0,0,0,1,0")) { 
								if(strNameGift.Split(',').Contains(item.ProductName+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+(item.ProductNum>0? "+" : "-"))) { continue; }
							}
							if(parameter.MProductPara.Equals("1,0,0,0,0,1")) { 
								if(strNameModel.Split(',').Contains(item.ProductName+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; }
							}
							if(parameter.MProductPara.Equals("1,0,0,0,1,1")) { 
								if(strNameGiftModel.Split(',').Contains(item.ProductName+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; }
							}
							if(parameter.MProductPara.Equals("1,0,1,0,0,0")) { 
								if(strNamePrice.Split(',').Contains(item.ProductName+"-"+item.PriceInDuty.ToString())) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,0,1,0")) { 
								if(strNamePriceGift.Split(',').Contains(item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,0,0,1")) { 
								if(strNamePriceModel.Split(',').Contains(item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,0,1,1")) {  
								if(strNamePriceGiftModel.Split(',').Contains(item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,0,1,0,0")) { 
								if(strNameDuty.Split(',').Contains(item.ProductName+"-"+ item.DutyPercent.ToString()+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,0,1,1,0")) { 
								if(strNameDutyGift.Split(',').Contains(item.ProductName+"-"+item.DutyPercent.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,0,1,0,1")) { 
								if(strNameDutyModel.Split(',').Contains(item.ProductName+"-"+item.DutyPercent.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							} 
							if(parameter.MProductPara.Equals("1,0,0,1,1,1")) { 
								if(strNameDutyGiftModel.Split(',').Contains(item.ProductName+"-"+ item.DutyPercent.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,1,0,0")) {
								if(strNamePriceDuty.Split(',').Contains(item.ProductName + "-" + item.PriceInDuty.ToString()+"-"+item.DutyPercent.ToString())) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,1,1,0")) {
								if(strNamePriceDutyGift.Split(',').Contains(item.ProductName + "-" + item.PriceInDuty.ToString()+"-"+item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,1,0,1")) { 
								if(strNamePriceDutyModel.Split(',').Contains(item.ProductName + "-" + item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,0,1,1,1,1")) {
								if(strNamePriceDutyGiftModel.Split(',').Contains(item.ProductName + "-" + item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							} 
							if(parameter.MProductPara.Equals("1,1,0,0,0,0")) { 
								if(strNameSku.Split(',').Contains(item.ProductName + "-" + item.ProductSku+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,0,0,1,0")) { 
								if(strNameSkuGift.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,0,0,0,1")) { 
								if(strNameSkuModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,0,0,1,1")) { 
								if(strNameSkuGiftModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,0,0,0")) { 
								if(strNameSkuPrice.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+item.PriceInDuty.ToString())) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,0,1,0")) {
								if(strNameSkuPriceGift.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,0,0,1")) {
								if(strNameSkuPriceModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.PriceInDuty.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							} 
							if(parameter.MProductPara.Equals("1,1,1,0,1,1")) { 
								if(strNameSkuPriceGiftModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.PriceInDuty.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,0,1,0,0")) { 
								if(strNameSkuDuty.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.DutyPercent.ToString()+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,0,1,1,0")) {
								if(strNameSkuDutyGift.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,0,1,0,1")) { 
								if(strNameSkuDutyModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							} 
							if(parameter.MProductPara.Equals("1,1,0,1,1,1")) { 
								if(strNameSkuDutyGiftModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5) + "-" + (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+(item.ProductNum>0? "+" : "-"))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,1,0,0")) {
								if(strNameSkuPriceDuty.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString())) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,1,1,0")) { 
								if(strNameSkuPriceDutyGift.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,1,0,1")) { 
								if(strNameSkuPriceDutyModel.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							}
							if(parameter.MProductPara.Equals("1,1,1,1,1,1")) { 
								if(strNameAll.Split(',').Contains(item.ProductName + "-" + item.ProductSku+"-"+ item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4))) { continue; } 
							} 
							// A line is skipped if infoF already holds a merged line with the same
							// ProductName and the same value in every switched-on field, with a
							// blank ExtendField4 or ExtendField5 read as "0". Each group is
							// therefore emitted by its first visited representative.
							var fliterOne = infoF.Where(o=>o.ProductName == item.ProductName);
							if(check.Length > 1&&check[1]=="1") {
								fliterOne = fliterOne.Where(o=>o.ProductSku == item.ProductSku).ToList();
							}
							if(check.Length > 2&&check[2]=="1") {
								fliterOne = fliterOne.Where(o=>o.PriceInDuty == item.PriceInDuty).ToList();
							}
							if(check.Length > 3&&check[3]=="1") {
								fliterOne = fliterOne.Where(o=>o.DutyPercent == item.DutyPercent).ToList();
							}
							if(check.Length > 4&&check[4]=="1") {
								fliterOne = fliterOne.Where(o=>(string.IsNullOrEmpty(o.ExtendField5)? "0" : o.ExtendField5) == (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)).ToList();
							}
							if(check.Length > 5&&check[5]=="1") {
								fliterOne = fliterOne.Where(o=>(string.IsNullOrEmpty(o.ExtendField4)? "0" : o.ExtendField4) == (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)).ToList();
							}
							if (fliterOne.Count()>0) {
								continue;
							}
							// infoH holds groups that netted to zero quantity and zero amount.
							// Their other members are skipped as well, so such a group contributes
							// no line at all.
							var flitter = infoH.Where(o=>o.ProductName == item.ProductName);
							if(check.Length > 1&&check[1]=="1") {
								flitter = flitter.Where(o=>o.ProductSku == item.ProductSku).ToList();
							}
							if(check.Length > 2&&check[2]=="1") {
								flitter = flitter.Where(o=>o.PriceInDuty == item.PriceInDuty).ToList();
							}
							if(check.Length > 3&&check[3]=="1") {
								flitter = flitter.Where(o=>o.DutyPercent == item.DutyPercent).ToList();
							}
							if(check.Length > 4&&check[4]=="1") {
								flitter = flitter.Where(o=>(string.IsNullOrEmpty(o.ExtendField5)? "0" : o.ExtendField5) == (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)).ToList();
							}
							if(check.Length > 5&&check[5]=="1") {
								flitter = flitter.Where(o=>(string.IsNullOrEmpty(o.ExtendField4)? "0" : o.ExtendField4) == (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)).ToList();
							}
							if(flitter.Count()>0) {
								continue;
							}
							// ee gathers every representative in cy of the current group,
							// including item itself, so the sums below cover the whole group.
							IEnumerable<GarvoDex_BillRelationInfo> ee = cy.Where(p=>p.ProductName == item.ProductName);
							if(check.Length > 1&&check[1]=="1") {
								ee = ee.Where(p=>p.ProductSku == item.ProductSku).ToList();
							} 
							if(check.Length > 2&&check[2]=="1") {
								ee = ee.Where(p=>p.PriceInDuty == item.PriceInDuty).ToList();
							}
							if(check.Length > 3&&check[3]=="1") {
								ee = ee.Where(p=>p.DutyPercent == item.DutyPercent).ToList();
							}
							if(check.Length > 4&&check[4]=="1") {
								ee = ee.Where(p=>(string.IsNullOrEmpty(p.ExtendField5)? "0" : p.ExtendField5) == (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)).ToList();
							}
							if(check.Length > 5&&check[5]=="1") {
								ee = ee.Where(p=>(string.IsNullOrEmpty(p.ExtendField4)? "0" : p.ExtendField4) == (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)).ToList();
							} 
							// For example, with only the name flag on, representatives A with 5
							// units for 50.00 and A with 1 unit for 12.00 give ProductNum 6 and
							// AmountInDuty 62.00. Amounts are rounded to two decimals with halves
							// going away from zero, so 10.005 becomes 10.01.
							item.ProductNum = ee.Sum(x=>x.ProductNum); 
							item.AmountInDuty = Math.Round(ee.Sum(x=>x.AmountInDuty),2
							,MidpointRounding.AwayFromZero); 
							item.AmountNoDuty = Math.Round(ee.Sum(x=>x.AmountNoDuty),2,
							MidpointRounding.AwayFromZero);
							// A group netting to zero in both quantity and amount goes to infoH
							// instead of infoF, so it is neither inserted nor counted in the
							// totals.
							if(item.AmountInDuty == 0 && item.ProductNum == 0) { 
								infoH.Add(item); 
							} else { 
								if(check.Length > 2&&check[2]=="1") {
									// 单价相同的明细保持原单价: price is part of the merge key, so the shared
									// price is kept and later lines of the group still match it.
								} else if(item.ProductNum !=0) {
									// When the price is not a grouping key, the group's prices can
									// differ, so the average is used instead. For example, 62.00 /
									// 6 gives a tax-inclusive unit price of about 10.3333.
									item.PriceInDuty =item.AmountInDuty/ item.ProductNum;
									item.PriceNoDuty =item.AmountNoDuty/ item.ProductNum; 
								} else { 
									// Zero quantity with a non-zero amount, such as +2 units at 10
									// and -2 units at 8 leaving 0 units and 4.00, gets a zero
									// price here. The quantity is raised to 1 further down.
									item.PriceInDuty = 0;
									item.PriceNoDuty = 0; 
								} 
								item.DutyNum = item.AmountInDuty - item.AmountNoDuty; 
								// A negative merged amount is reported once per product name
								// unless ExtendField5 is "1". The test is a substring match on the
								// whole message, so a name contained in another reported name also
								// counts as already reported.
								if(item.ExtendField5!="1"&&item.AmountInDuty<0&&!ptps.Contains(item.ProductName))ptps+="商品"+item.ProductName+"金额为负，\r\n";
							// If ptps mentions this name, its negative-amount entry is reworded to
							// list the switched-on fields: 规格 for SKU, 价格 for price, 税率 for rate,
							// 赠品 for ExtendField5 and 型号 for ExtendField4. The name-only setting
							// keeps the negative-amount wording.
							if(parameter.MProductPara.Equals("1,0,0,0,0,0")) {  
							}
							if(parameter.MProductPara.Equals("1,0,0,0,1,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"赠品不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,0,0,0,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"型号不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,0,0,1,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"赠品型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,0,1,0,0,0")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,1,0,1,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、赠品不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,1,0,0,1")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、型号不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,1,0,1,1")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、赠品、型号不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,0,1,0,0")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"税率不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,0,0,1,1,0")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"税率、赠品不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,0,1,0,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"税率、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,0,0,1,1,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"税率、赠品、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,0,1,1,0,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、税率不一致，"); 
							} 
							if(parameter.MProductPara.Equals("1,0,1,1,1,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、税率、赠品不一致，");
							}
							if(parameter.MProductPara.Equals("1,0,1,1,0,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、税率、型号不一致，"); 
							} 
							if(parameter.MProductPara.Equals("1,0,1,1,1,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"价格、税率、赠品、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,1,0,0,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格不一致，");
							}
							if(parameter.MProductPara.Equals("1,1,1,0,1,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、赠品不一致，");
							}
							if(parameter.MProductPara.Equals("1,1,1,0,0,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,1,0,1,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、赠品、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,0,0,0,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格不一致，"); }
							if(parameter.MProductPara.Equals("1,1,0,0,1,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、赠品不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,0,0,0,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、型号不一致，");
							}
							if(parameter.MProductPara.Equals("1,1,0,0,1,1")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、赠品、型号不一致，");
							}
							if(parameter.MProductPara.Equals("1,1,0,1,0,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、税率不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,0,1,1,0")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、税率、赠品不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,0,1,0,1")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、税率、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,0,1,1,1")) { 
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、税率、赠品、型号不一致，");
							}
							if(parameter.MProductPara.Equals("1,1,1,1,0,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、税率不一致，");
							}
							if(parameter.MProductPara.Equals("1,1,1,1,1,0")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、税率、赠品不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,1,1,0,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、税率、型号不一致，"); 
							}
							if(parameter.MProductPara.Equals("1,1,1,1,1,1")) {
								if (ptps.Contains(item.ProductName)) ptps=ptps.Replace("商品"+item.ProductName+"金额为负，" ,"商品"+item.ProductName+"规格、价格、税率、赠品、型号不一致，"); 
							}
							// A non-positive quantity with a positive amount becomes 1 unit.
							// Continuing the example above, 0 units for 4.00 becomes 1 unit, and
							// the save loop then sets the unit price to 4.00 / 1 = 4.00.
							if(item.ProductNum <= 0 && item.AmountInDuty > 0) { 
								item.ProductNum = 1;
							} 
							// Every emitted line's keys are appended to all the key strings,
							// whichever flags are active.
							strName+=item.ProductName+",";
							strNameSku+=item.ProductName+"-"+item.ProductSku+",";
							strNamePrice+=item.ProductName+"-"+item.PriceInDuty.ToString()+",";
							strNameDuty+=item.ProductName+"-"+item.DutyPercent.ToString()+",";
							strNameGift+=item.ProductName+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+",";
							strNameModel+=item.ProductName+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameSkuPrice+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+",";
							strNameSkuDuty+=item.ProductName+"-"+item.ProductSku+"-"+item.DutyPercent.ToString()+",";
							strNameSkuGift+=item.ProductName+"-"+item.ProductSku+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+",";
							strNameSkuModel+=item.ProductName+"-"+item.ProductSku+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNamePriceDuty+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+item.DutyPercent.ToString()+",";
							strNamePriceGift+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+",";
							strNamePriceGiftModel+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNamePriceModel+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameGiftModel+=item.ProductName+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNameDutyGift+=item.ProductName+"-"+item.DutyPercent.ToString()+"-"+(string.IsNullOrEmpty(item
							.ExtendField5)? "0" : item.ExtendField5)+",";
							strNameDutyModel+=item.ProductName+"-"+item.DutyPercent.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameDutyGiftModel+=item.ProductName+"-"+item.DutyPercent.ToString()+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNameSkuPriceDuty+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+",";
							strNameSkuPriceGift+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+",";
							strNameSkuPriceModel+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameSkuPriceGiftModel+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNameSkuDutyGift+=item.ProductName+"-"+item.ProductSku+"-"+item.DutyPercent.ToString()+"-" +
							(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+",";
							strNameSkuDutyModel+=item.ProductName+"-"+item.ProductSku+"-"+item.DutyPercent.ToString()+"-" +
							(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNameSkuDutyGiftModel+=item.ProductName+"-"+item.ProductSku+"-"+item.DutyPercent.ToString()+"-" +
							(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameSkuGiftModel+=item.ProductName+"-"+item.ProductSku+"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNamePriceDutyGift+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+item.DutyPercent.ToString()+
							"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+",";
							strNamePriceDutyModel+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+item.DutyPercent.ToString()+
							"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4)+",";
							strNamePriceDutyGiftModel+=item.ProductName+"-"+item.PriceInDuty.ToString()+"-"+item.DutyPercent.ToString()+
							"-"+(string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5)+"-"+(string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameSkuPriceDutyGift+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item
							.ExtendField5)+",";
							strNameSkuPriceDutyModel+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item
							.ExtendField4)+",";
							strNameAll+=item.ProductName+"-"+item.ProductSku+"-"+item.PriceInDuty.ToString()+"-"+ item.DutyPercent.ToString()+"-"+ (string.IsNullOrEmpty(item.ExtendField5)? "0" : item.ExtendField5) +
							"-"+ (string.IsNullOrEmpty(item.ExtendField4)? "0" : item.ExtendField4) +",";
							// infoF both holds the merged line for insertion and acts as the
							// lookup that makes the other members of its group skip.
							infoF.Add(item); 
							} 
						}
						// Totals are summed only after the loop, so they reflect the rounded group
						// amounts and any quantity raised to 1.
						foreach(var item in infoF) { 
							totalProductNum+=item.ProductNum; 
							totalAmount+=item.AmountInDuty; 
						} 
					}
					// Any collected problem aborts the merge, with all entries shown in one
					// message. Nothing has been saved yet, but in mode "1" the loaded objects and
					// parameter.MProductPara have already been changed.
					if(!string.IsNullOrEmpty(ptps)) { 
						MessageDxUtil.ShowError(kptitle+":"+ptps+"不支持合并！");
						return; 
					}
				}
 				// The first selected row's bill supplies the new header, and an empty ID list
 				// throws here.
 				string guid = id[0]; 
				var firstBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(guid); 
				Random rand = new Random(); 
				GarvoDex_BillInfo billInfo = new GarvoDex_BillInfo(); 
				billInfo.ID = GenerateId();
				// SaleNo is "H-", then the first bill's trimmed SaleNo, then "-M" and a random
				// number from 0 to 999, for example "H-S100-M42".
				billInfo.SaleNo = "H-"+firstBill.SaleNo.Trim()+"-M"+rand.Next(1000); 
				billInfo.Status = firstBill.Status; 
				billInfo.Type = firstBill.Type; 
				billInfo.BtypeId = firstBill.BtypeId; 
				billInfo.CustomerName = firstBill.CustomerName;
				billInfo.CustomerDutyNo = firstBill.CustomerDutyNo; 
				billInfo.CustomerInfo = firstBill.CustomerInfo; 
				billInfo.CustomerTelephone = firstBill.CustomerTelephone; 
				billInfo.CustomerBankName = firstBill.CustomerBankName; 
				billInfo.CustomerBank = firstBill.CustomerBank; 
				billInfo.Payee =firstBill.Payee; 
				billInfo.Reviewer = firstBill.Reviewer; 
				billInfo.ExtendField1 = firstBill.ExtendField1; 
				// The summed quantity and tax-inclusive amount are stored as text, formatted by
				// decimal.ToString in the current culture.
				billInfo.ExtendField2 =totalProductNum.ToString(); 
				billInfo.ExtendField3 = totalAmount.ToString(); 
				billInfo.ExtendField4 = kpinf; 
				billInfo.ExtendField5 = max; 
				billInfo.ExtendField9 = um2; 
				billInfo.ExtendField10 = sig2; 
				billInfo.ExtendField13 = firstBill.ExtendField13; 
				billInfo.CreateTime = DateTime.Now; 
				billInfo.ExtendField14 = Portal.gc.UserName; 
				// The header is inserted first, and its ID is then assigned to every detail line.
				BLLFactory<GarvoDex_Bill>.Instance.Insert(billInfo); 
				int sortV = 0; 
				// Each line gets a new ID, points to the new header and is numbered 1, 2, 3 and so
				// on in infoF order. The entity objects loaded above are reused for insertion.
				foreach(var ij in infoF) { 
					sortV ++;
					ij.ID = GenerateId();
					ij.BillID = billInfo.ID; 
					// The unit price is recomputed as amount divided by quantity when the quantity
					// is non-zero, so it matches the saved totals.
					if(ij.ProductNum != 0) { ij.PriceInDuty = ij.AmountInDuty/ij.ProductNum; 
					ij.PriceNoDuty = ij.AmountNoDuty/ij.ProductNum; } 
					// SortV is overwritten here, so the new bill's line order comes from infoF
					// order and not from the source bills' SortV.
					ij.SortV = sortV; 
					BLLFactory<GarvoDex_BillRelation>.Instance.Insert(ij); 
				} 
				// Once the header and every line have been inserted without an exception, Status
				// 100 is written to each source bill with one UPDATE per ID, with quotes doubled
				// as above.
				for(int i = 0; i<id.Count; i++) { 
					string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id[i].Replace("'", "''")); 
					BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, strSql);
				} 
			} catch(Exception ex) {
                // Inserts or updates that finished before an exception are not undone by this
                // handler. The error is logged and then shown.
                LogTextHelper.Error(ex); 
				// A message containing the truncation text 将截断字符串或二进制数据 is replaced by one saying
				// the data exceeds the maximum length allowed to save.
				if(ex.Message.Contains("将截断字符串或二进制数据")) 
				MessageDxUtil.ShowError("数据字符数超过允许保存的最大值"); 
				else 
					MessageDxUtil.ShowError(ex.Message); 
				// The merge-failed notice, prefixed with kptitle, follows whichever message was
				// shown before it.
				MessageDxUtil.ShowError(kptitle+"合并失败"); 
			} 
		}
		#endregion 
	} 
}
