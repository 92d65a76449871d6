/*
 * Checks CustomFieldsModel against mocked services. The workspace hands out a proxy whose entity
 * manager supplies both the system configuration, holding three custom fields, and the one
 * cardholder entity. The model keeps only the fields of the requested entity type and loads each
 * value from the entity or from the field default. It reports whether the mandatory fields are
 * filled and writes the values back through SetCustomFieldValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.CustomFields.Editor;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Moq;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Root
{
    public class CustomFieldsModelTests
    {
        /// <summary>
        /// A custom field definition as the system configuration holds it.
        /// </summary>
        private sealed class Field : ICustomField
        {
            /// <summary>
            /// Each instance gets its own Guid, so fields are told apart by key even when their
            /// other properties match.
            /// </summary>
            public Guid Guid { get; } = Guid.NewGuid();
            public string FieldName { get; set; }
            public CustomFieldType ValueType { get; set; }
            public EntityType EntityType { get; set; }
            public object DefaultValue { get; set; }
            public bool IsMandatory { get; set; }
            public bool ShowInReports { get; set; }
            public Guid Partition { get; set; }
            public IList<string> ValueList { get; set; } = new List<string>();
        }

        /// <summary>
        /// Badge is mandatory. Floor's default is the text "3", which the model turns into the
        /// integer 3 for an Int32 field. Lens belongs to cameras and must be left out of a
        /// cardholder's items.
        /// </summary>
        private readonly Field m_badge = new Field { FieldName = "Badge", ValueType = CustomFieldType.Text, EntityType = EntityType.Cardholder, IsMandatory = true };
        private readonly Field m_floor = new Field { FieldName = "Floor", ValueType = CustomFieldType.Int32, EntityType = EntityType.Cardholder, DefaultValue = "3" };
        private readonly Field m_lens = new Field { FieldName = "Lens", ValueType = CustomFieldType.Text, EntityType = EntityType.Camera };
        private readonly Guid m_cardholder = Guid.NewGuid();
        /// <summary>
        /// One mock serves both as ICustomFieldEntity and, through As&lt;IBOEntity&gt;(), as
        /// IBOEntity, so calls made through either interface are recorded on it and can be
        /// verified.
        /// </summary>
        private readonly Mock<ICustomFieldEntity> m_entity = new Mock<ICustomFieldEntity>();
        private readonly IWorkspace m_workspace;

        public CustomFieldsModelTests()
        {
            var configuration = new Mock<IBOSystemConfiguration>();
            configuration.Setup(c => c.CustomFields).Returns(new List<ICustomField> { m_badge, m_floor, m_lens });
            m_entity.As<IBOEntity>().Setup(e => e.EntityGuid).Returns(m_cardholder);
            var entityManager = new Mock<IEntityManager>();
            entityManager.Setup(m => m.SystemConfiguration).Returns(configuration.Object);
            entityManager.Setup(m => m.GetEntity<IBOEntity>(m_cardholder)).Returns(m_entity.As<IBOEntity>().Object);
            var proxy = new Mock<IDatastoreProxy>();
            proxy.Setup(p => p.EntityManager).Returns(entityManager.Object);
            var workspace = new Mock<IWorkspace>();
            workspace.Setup(w => w.Proxy).Returns(proxy.Object);
            m_workspace = workspace.Object;
        }

        [Fact]
        public void AnEntitysCustomFields_AreEditedWithItsValues_AndSavedBackToIt()
        {
            // Only Badge has a stored value; Floor's lookup returns the loose mock's default null,
            // so the model falls back to the field default.
            m_entity.Setup(e => e.GetCustomFieldValue(m_badge.Guid)).Returns("B-12");

            var model = new CustomFieldsModel(m_workspace, m_cardholder, new EntityTypeData(EntityType.Cardholder));

            // Only the cardholder's fields; a field the entity has no value for starts at its default.
            Assert.Equal(new[] { "Badge", "Floor" }, model.Items.Select(item => item.Name));
            Assert.Equal(new object[] { "B-12", 3 }, model.Items.Select(item => item.Value));
            Assert.True(model.IsValid());

            model.Items[1].SetValue(7);
            // Saving writes every item, the unchanged Badge included, and nothing for the camera
            // field.
            model.SaveCustomFieldList(m_entity.As<IBOEntity>().Object);

            m_entity.Verify(e => e.SetCustomFieldValue(m_badge.Guid, "B-12"));
            m_entity.Verify(e => e.SetCustomFieldValue(m_floor.Guid, 7));
            m_entity.Verify(e => e.SetCustomFieldValue(m_lens.Guid, It.IsAny<object>()), Times.Never());
        }

        [Fact]
        public void ANewEntity_StartsAtTheDefaults_AndIsNotValidUntilItsMandatoryFieldsAreFilled()
        {
            // With Guid.Empty as the entity id, the items start at their defaults: an empty string
            // for the text field and 3 for Floor. The mandatory Badge is therefore empty and the
            // model is invalid.
            var model = new CustomFieldsModel(m_workspace, Guid.Empty, new EntityTypeData(EntityType.Cardholder));

            Assert.Equal(new object[] { string.Empty, 3 }, model.Items.Select(item => item.Value));
            Assert.False(model.IsValid());

            model.Items.OfType<TypedFieldItemText>().Single().SetValue("B-40");
            Assert.True(model.IsValid());
        }
    }
}
