// Stand-in for the platform's e-mail templates (the framework assembly is not here): the fields an e-mail sent on an
// event may name ({Name}): the event's own, those of its source entity and of its conditional entity, each with the
// custom fields the administrators added to that entity type; and the checks that a template names only those.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Common.Core.Email
{
    public static class EmailHelper
    {
        private static readonly Regex s_fieldPattern = new Regex(@"\{([^{}]+)\}");

        private static readonly string[] s_entityFields = { "Name", "Description", "LogicalId" };

        private static readonly EntityType[] s_picturedTypes = { EntityType.Cardholder, EntityType.Visitor, EntityType.User };

        /// <summary>
        /// The entity type the event comes from: the one given, or for an event without one, None.
        /// </summary>
        public static EntityType GetSourceEntityType(EventTypeData eventType, EntityType sourceEntityType)
        {
            return eventType == null ? EntityType.None : sourceEntityType;
        }

        /// <summary>
        /// The entity type of the event's condition; None when it is the source's own type.
        /// </summary>
        public static EntityType GetConditionalEntityType(EventTypeData eventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            return eventType == null || conditionalEntityType == sourceEntityType ? EntityType.None : conditionalEntityType;
        }

        /// <summary>
        /// The fields a template of the event may write.
        /// </summary>
        public static IList<EmailField> GetEventFields(IDatastoreProxy proxy, EventTypeData eventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            var fields = new List<EmailField>();
            if (eventType == null)
            {
                return fields;
            }
            fields.Add(new EmailField("EventType", "EventType", string.Empty, false));
            fields.Add(new EmailField("EventTimestamp", "EventTimestamp", string.Empty, false));
            AddEntityFields(fields, proxy, "Source", sourceEntityType, false);
            AddEntityFields(fields, proxy, "Conditional", conditionalEntityType, false);
            return fields;
        }

        /// <summary>
        /// The image fields of the event, which an e-mail can attach.
        /// </summary>
        public static IList<EmailField> GetEventImageFields(IDatastoreProxy proxy, EventTypeData eventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            var fields = new List<EmailField>();
            if (eventType == null)
            {
                return fields;
            }
            AddEntityFields(fields, proxy, "Source", sourceEntityType, true);
            AddEntityFields(fields, proxy, "Conditional", conditionalEntityType, true);
            return fields;
        }

        /// <summary>
        /// Whether every field the text names is a field of the event.
        /// </summary>
        public static bool Validate(IDatastoreProxy proxy, string text, EventTypeData eventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            return GetUnknownFields(proxy, text, eventType, sourceEntityType, conditionalEntityType).Count == 0;
        }

        /// <summary>
        /// Whether every field the document names is a field of the event; the unknown ones are underlined in red.
        /// </summary>
        public static bool Validate(IDatastoreProxy proxy, FlowDocument document, EventTypeData eventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            ClearValidationStyle(document);
            HashSet<string> known = new HashSet<string>(GetEventFields(proxy, eventType, sourceEntityType, conditionalEntityType).Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
            bool isValid = true;
            TextPointer position = document.ContentStart;
            while (position != null && position.CompareTo(document.ContentEnd) < 0)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string text = position.GetTextInRun(LogicalDirection.Forward);
                    foreach (Match match in s_fieldPattern.Matches(text))
                    {
                        if (!known.Contains(match.Groups[1].Value))
                        {
                            isValid = false;
                            TextPointer start = position.GetPositionAtOffset(match.Index);
                            TextPointer end = position.GetPositionAtOffset(match.Index + match.Length);
                            new TextRange(start, end).ApplyPropertyValue(Inline.TextDecorationsProperty, InvalidFieldDecorations);
                        }
                    }
                    position = position.GetPositionAtOffset(text.Length);
                }
                else
                {
                    position = position.GetNextContextPosition(LogicalDirection.Forward);
                }
            }
            return isValid;
        }

        /// <summary>
        /// Takes away the underlining of the unknown fields.
        /// </summary>
        public static void ClearValidationStyle(FlowDocument document)
        {
            foreach (Run run in GetRuns(document.Blocks))
            {
                if (run.TextDecorations != null && run.TextDecorations.Any(d => d.Pen != null && d.Pen.Brush == Brushes.Red))
                {
                    run.TextDecorations = null;
                }
            }
        }

        private static TextDecorationCollection InvalidFieldDecorations
        {
            get
            {
                return new TextDecorationCollection { new TextDecoration(TextDecorationLocation.Underline, new Pen(Brushes.Red, 1), 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended) };
            }
        }

        private static List<string> GetUnknownFields(IDatastoreProxy proxy, string text, EventTypeData eventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            var unknown = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return unknown;
            }
            HashSet<string> known = new HashSet<string>(GetEventFields(proxy, eventType, sourceEntityType, conditionalEntityType).Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
            foreach (Match match in s_fieldPattern.Matches(text))
            {
                if (!known.Contains(match.Groups[1].Value))
                {
                    unknown.Add(match.Groups[1].Value);
                }
            }
            return unknown;
        }

        private static void AddEntityFields(List<EmailField> fields, IDatastoreProxy proxy, string role, EntityType entityType, bool images)
        {
            if (entityType == EntityType.None)
            {
                return;
            }
            string group = role + " (" + entityType + ")";
            if (images)
            {
                if (Array.IndexOf(s_picturedTypes, entityType) >= 0)
                {
                    fields.Add(new EmailField(role + ".Picture", "Picture", group, true));
                }
            }
            else
            {
                foreach (string field in s_entityFields)
                {
                    fields.Add(new EmailField(role + "." + field, field, group, false));
                }
            }
            IBOSystemConfiguration configuration = proxy?.EntityManager?.SystemConfiguration;
            if (configuration?.CustomFields == null)
            {
                return;
            }
            foreach (ICustomField customField in configuration.CustomFields.Where(f => f.EntityType == entityType))
            {
                if ((customField.ValueType == CustomFieldType.Image) == images)
                {
                    fields.Add(new EmailField(role + "." + customField.FieldName, customField.FieldName, group, images));
                }
            }
        }

        private static IEnumerable<Run> GetRuns(IEnumerable<Block> blocks)
        {
            foreach (Block block in blocks)
            {
                if (block is Paragraph paragraph)
                {
                    foreach (Run run in GetRuns(paragraph.Inlines))
                    {
                        yield return run;
                    }
                }
                else if (block is List list)
                {
                    foreach (ListItem item in list.ListItems)
                    {
                        foreach (Run run in GetRuns(item.Blocks))
                        {
                            yield return run;
                        }
                    }
                }
                else if (block is Section section)
                {
                    foreach (Run run in GetRuns(section.Blocks))
                    {
                        yield return run;
                    }
                }
            }
        }

        private static IEnumerable<Run> GetRuns(InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is Run run)
                {
                    yield return run;
                }
                else if (inline is Span span)
                {
                    foreach (Run inner in GetRuns(span.Inlines))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
