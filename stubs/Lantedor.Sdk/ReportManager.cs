// Stand-in for the directory server's client API (not available here): makes the report queries that run against the in-process directory.
using System;
using Lantedor.Sdk.Queries;

namespace Lantedor.Sdk
{
    public class ReportManager
    {
        readonly Engine m_engine;

        internal ReportManager(Engine engine)
        {
            m_engine = engine;
        }

        public ReportQuery CreateReportQuery(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.EntityConfiguration:
                    return new EntityConfigurationQuery(m_engine);
                default:
                    throw new ArgumentException("No query for report " + reportType, nameof(reportType));
            }
        }
    }
}
