/*
 * One line of a CSV file, as its fields in order.
 */
using System.Collections.Generic;

namespace OPC_SecurityCenter
{
    public class CsvRow : List<string>
    {
    }
}
