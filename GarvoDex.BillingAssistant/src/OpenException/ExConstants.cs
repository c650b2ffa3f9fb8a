/*
 * Error codes with their messages. Each code is kept as a string so that its leading zeros
 * survive, and its message sits in the constant next to it.
 */
namespace GarvoDex.BillingAssistant.UI.OpenException
{
    public class ExConstants
    {
        public const string security_Decryption = "0701";
        public const string security_Encryption_Msg = "加密异常";
        public const string security_Decryption_arithmeticNULL = "070103";
        public const string security_Decryption_arithmeticNULL_Msg = "无法识别加密算法";
        public const string input_Data_Null = "0101";
        public const string input_Data_Null_Msg = "入参为空";
        public const string input_Data_Type = "0201";
        public const string input_Data_Type_Msg = "输入参数格式有误";
        /// <summary>
        /// A second message for the same input_Data_Type code.
        /// </summary>
        public const string input_Data_Type_Msg1 = "必填项输入参数空";
        public const string http_invoke_Interrupt = "040102";
        public const string http_invoke_Interrupt_Msg = "http连接异常";
    }
}
