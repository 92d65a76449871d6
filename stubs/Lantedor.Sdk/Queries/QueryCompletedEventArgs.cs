// Stand-in for the directory server's client API (not available here): the result of a report query, one row per entity.
using System;
using System.Data;

namespace Lantedor.Sdk.Queries
{
    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(bool success, DataTable data)
        {
            Success = success;
            Data = data;
        }

        public bool Success { get; }

        public DataTable Data { get; }
    }
}
