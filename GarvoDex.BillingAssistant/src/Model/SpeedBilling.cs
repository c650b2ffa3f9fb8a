/*
 * Flat record for one billing request. It holds the c_-prefixed kp name, code, address, phone and
 * bank fields, plus invoicetype, platType, sType, source, remarks, adddate and alipayuserid. Every
 * field is a string, including adddate, so any parsing or formatting of values is left to the code
 * that fills or reads the record.
 */
namespace GarvoDex.BillingAssistant.UI.Model
{
    public class SpeedBilling
    {
        public string adddate
        {
            get;
            set;
        }

        public string alipayuserid
        {
            get;
            set;
        }

        public string c_account_blank
        {
            get;
            set;
        }

        public string c_bank_account
        {
            get;
            set;
        }

        public string c_kpaddr
        {
            get;
            set;
        }

        public string c_kpcode
        {
            get;
            set;
        }

        public string c_kpname
        {
            get;
            set;
        }

        public string c_kptel
        {
            get;
            set;
        }

        public string invoicetype
        {
            get;
            set;
        }

        public string platType
        {
            get;
            set;
        }

        public string remarks
        {
            get;
            set;
        }

        public string sType
        {
            get;
            set;
        }

        public string source
        {
            get;
            set;
        }
    }
}
