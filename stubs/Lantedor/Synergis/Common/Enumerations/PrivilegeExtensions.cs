// Stand-in for the framework's enumerations (the framework assembly is not here): a privilege's name in words.
using System.Text.RegularExpressions;

namespace Lantedor.Synergis.Common.Enumerations
{
    public static class PrivilegeExtensions
    {
        /// <summary>
        /// "ViewLiveVideo" as "View live video".
        /// </summary>
        public static string ToPrettyString(this Privilege privilege)
        {
            string words = Regex.Replace(privilege.ToString(), "(?<=[a-z])([A-Z])", " $1").ToLowerInvariant();
            return words.Length == 0 ? words : char.ToUpperInvariant(words[0]) + words.Substring(1);
        }

        extension(Privilege privilege)
        {
            /// <summary>
            /// The id of the privilege (a guid made from its name), under which the directory and the privileges files
            /// name it.
            /// </summary>
            public System.Guid Id
            {
                get
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        return new System.Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("Privilege." + privilege)));
                    }
                }
            }
        }

        /// <summary>
        /// The privilege of an id, or Privilege.None when no privilege has it.
        /// </summary>
        public static Privilege FromId(System.Guid id)
        {
            foreach (Privilege privilege in System.Enum.GetValues(typeof(Privilege)))
            {
                if (privilege.Id == id)
                {
                    return privilege;
                }
            }
            return Privilege.None;
        }
    }
}
