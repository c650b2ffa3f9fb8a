/*
 * Holds the connection details for one database and builds a connection string from four of them.
 */
using Microsoft.CSharp;
using System;

namespace GarvoDex.BillingAssistant.UI.Model
{
    public class DatabaseInfo
    {
        public string DbName
        {
            get;
            set;
        }

        public string ERPName
        {
            get;
            set;
        }

        public Guid id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string ServerName
        {
            get;
            set;
        }

        public int SqlNumber
        {
            get;
            set;
        }

        public string String_0
        {
            get;
            set;
        }

        public string Uid
        {
            get;
            set;
        }

        public string GetConnString()
        {
            // Joins the fields as key=value pairs. For example, ServerName S, Uid U, Password P
            // and DbName D give Data Source=S;Uid=U;Password=P;Database=D;. string.Concat treats a
            // null field as empty, so a missing Password yields Password=;.
            return string.Concat(new[]
            {
                "Data Source=",
                this.ServerName,
                ";Uid=",
                this.Uid,
                ";Password=",
                this.Password,
                ";Database=",
                this.DbName,
                ";"
            });
        }
    }
}
