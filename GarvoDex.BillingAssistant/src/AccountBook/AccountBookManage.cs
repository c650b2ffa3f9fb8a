/*
 * Holds one account book's settings as a mutable set of auto-properties: IDs and version fields,
 * database connection values, a type name and a flag, many SQL text properties, five extension
 * fields and two max-flag values. The class has no constructor, methods or validation. Until a
 * caller assigns them, every string stays null, both ints stay 0 and Flag stays false. What the
 * values mean, and the order they are filled and read in, is up to the code that uses the class.
 */
namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    /// <summary>
    /// 账套管理类
    /// </summary>
    public class AccountBookManage
    {
        /// <summary>
        /// ID and Version_ID default to 0, so an instance whose IDs were never assigned looks the
        /// same as one where both were set to 0.
        /// </summary>
        public int ID { get; set; }
        public int Version_ID { get; set; }
        public string BookName { get; set; }
        public string DataUser { get; set; }
        public string DataPassword { get; set; }
        public string DataServer { get; set; }
        public string DataBase { get; set; }
        /// <summary>
        /// Version_Name is stored apart from Version_ID, and nothing here keeps the two consistent.
        /// </summary>
        public string Version_Name { get; set; }

        /// <summary>
        /// DataBaseType is free text rather than an enum, so any string is accepted, including null
        /// or empty.
        /// </summary>
        public string DataBaseType { get; set; }
        public bool Flag { get; set; }

        /// <summary>
        /// The A group runs from SQLA1 to SQLA15, each number with a _1 and a _2 property, thirty
        /// strings in all; nothing links a pair, so setting one leaves its partner null.
        /// </summary>
        public string SQLA1_1 { get; set; }
        public string SQLA1_2 { get; set; }
        public string SQLA2_1 { get; set; }
        public string SQLA2_2 { get; set; }
        public string SQLA3_1 { get; set; }
        public string SQLA3_2 { get; set; }
        public string SQLA4_1 { get; set; }
        public string SQLA4_2 { get; set; }
        public string SQLA5_1 { get; set; }
        public string SQLA5_2 { get; set; }
        public string SQLA6_1 { get; set; }
        public string SQLA6_2 { get; set; }
        public string SQLA7_1 { get; set; }
        public string SQLA7_2 { get; set; }
        public string SQLA8_1 { get; set; }
        public string SQLA8_2 { get; set; }
        public string SQLA9_1 { get; set; }
        public string SQLA9_2 { get; set; }
        public string SQLA10_1 { get; set; }
        public string SQLA10_2 { get; set; }
        public string SQLA11_1 { get; set; }
        public string SQLA11_2 { get; set; }
        public string SQLA12_1 { get; set; }
        public string SQLA12_2 { get; set; }
        public string SQLA13_1 { get; set; }
        public string SQLA13_2 { get; set; }
        public string SQLA14_1 { get; set; }
        public string SQLA14_2 { get; set; }
        public string SQLA15_1 { get; set; }
        public string SQLA15_2 { get; set; }

        /// <summary>
        /// The B, C and D groups each have five numbered pairs in the same _1/_2 pattern.
        /// </summary>
        public string SQLB1_1 { get; set; }
        public string SQLB1_2 { get; set; }
        public string SQLB2_1 { get; set; }
        public string SQLB2_2 { get; set; }
        public string SQLB3_1 { get; set; }
        public string SQLB3_2 { get; set; }
        public string SQLB4_1 { get; set; }
        public string SQLB4_2 { get; set; }
        public string SQLB5_1 { get; set; }
        public string SQLB5_2 { get; set; }

        public string SQLC1_1 { get; set; }
        public string SQLC1_2 { get; set; }
        public string SQLC2_1 { get; set; }
        public string SQLC2_2 { get; set; }
        public string SQLC3_1 { get; set; }
        public string SQLC3_2 { get; set; }
        public string SQLC4_1 { get; set; }
        public string SQLC4_2 { get; set; }
        public string SQLC5_1 { get; set; }
        public string SQLC5_2 { get; set; }
        public string SQLD1_1 { get; set; }
        public string SQLD1_2 { get; set; }
        public string SQLD2_1 { get; set; }
        public string SQLD2_2 { get; set; }
        public string SQLD3_1 { get; set; }
        public string SQLD3_2 { get; set; }
        public string SQLD4_1 { get; set; }
        public string SQLD4_2 { get; set; }
        public string SQLD5_1 { get; set; }
        public string SQLD5_2 { get; set; }

        /// <summary>
        /// The pattern breaks here: F1 and H1 have only a _1 property, while G1 has both.
        /// </summary>
        public string SQLF1_1 { get; set; }
        public string SQLG1_1 { get; set; }
        public string SQLG1_2 { get; set; }

        public string SQLH1_1 { get; set; }


        public string ExtendField1 { get; set; } //扩展字段
        public string ExtendField2 { get; set; } //扩展字段
        public string ExtendField3 { get; set; } //扩展字段
        public string ExtendField4 { get; set; } //扩展字段
        public string ExtendField5 { get; set; } //扩展字段

        /// <summary>
        /// MaxFlagCustomer and MaxFlagProduct are stored as strings, not numbers.
        /// </summary>
        public string MaxFlagCustomer { get; set; }
        public string MaxFlagProduct { get; set; }


    }


}
