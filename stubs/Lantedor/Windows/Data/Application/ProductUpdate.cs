// Stand-in for the UI framework's application data (the framework assembly is not here): an update installed on the product.
using System;

namespace Lantedor.Windows.Data.Application
{
    public class ProductUpdate
    {
        public ProductUpdate(string name, DateTime installDate)
        {
            Name = name;
            InstallDate = installDate;
        }

        public string Name { get; }

        public DateTime InstallDate { get; }
    }
}
