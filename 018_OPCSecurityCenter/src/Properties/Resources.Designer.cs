/*
 * The program's resources (Properties/Resources.resx): the company image of the About window, a blank
 * placeholder here.
 */
namespace OPC_SecurityCenter.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("OPC_SecurityCenter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap BRADATO_COMPANY_IMAGE
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BRADATO_COMPANY_IMAGE"); }
        }
    }
}
