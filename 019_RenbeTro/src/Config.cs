namespace RenbeTro
{
    class Config
    {
        public const string _Title = "RenbeTro";

        public const string _Description = "BRADATO Gen Code Info - Library";

        public const string _Configuration = "";

        public const string _Company = "Fabrikam Software Ltd";

        public const string _Product = "RenbeTro";

        public const string _Copyright = "Copyright ©  2013 Fabrikam Software Ltd";

        public const string _Trademark = "";

        public const string _Culture = "";

        /// <summary>
        /// Four-part dotted version string; because it is const, callers compile in its value, so a
        /// change only reaches code that is rebuilt.
        /// </summary>
        public const string _Version = "1.0.3.0";
    }
}
