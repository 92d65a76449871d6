// Stand-in for the workspace host's page contract (the host framework is not here): a page the user opened as a task.
using System;

namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    public interface IUserTaskPage
    {
        /// <summary>
        /// The type of the task (the page type, marked with its TaskAttribute).
        /// </summary>
        Type TaskType { get; }
    }
}
