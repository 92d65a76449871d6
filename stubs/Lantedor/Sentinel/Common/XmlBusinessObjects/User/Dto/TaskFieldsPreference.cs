// Stand-in for the directory's user record (the framework assembly is not here): the fields a user shows in a kind of task.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.User.Dto
{
    public class TaskFieldsPreference
    {
        public Guid Task { get; set; }

        public List<FieldPreference> FieldsPreference { get; set; } = new List<FieldPreference>();

        public List<FieldPreference> SecondaryFieldsPreference { get; set; } = new List<FieldPreference>();
    }
}
