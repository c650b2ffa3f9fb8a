/*
 * Exception that carries an integer code along with its message. The parameterless constructor
 * sets the code to 200, and GetCode returns whichever code the chosen constructor stored.
 */
using System;


namespace GarvoDex.BillingAssistant.UI.OpenException
{
    public class OpensnsException : System.ApplicationException
    {
        private int code;

        /// <summary>
        /// 默认错误码总是200
        /// </summary>
        public OpensnsException()
        {
            this.code = 200;
        }

        /// <summary>
        /// 指定错误码参数的构造方法
        /// </summary>
        /// <param name="message"></param>
        /// <param name="code"></param>
        public OpensnsException(string message, int code) : base(message)
        {
            this.code = code;
        }

        /// <summary>
        /// Keeps the causing exception as InnerException while still recording the code.
        /// </summary>
        public OpensnsException(string message, System.Exception inner, int code) : base(message, inner)
            {
            this.code = code;
        }
        /**
	     * 代码获取方法
	     */
        public int GetCode()
        {
            return this.code;
        }
    }
}
