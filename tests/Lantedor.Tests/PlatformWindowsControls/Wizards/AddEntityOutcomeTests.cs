/*
 * Checks two result types of the add-entity wizard. AddEntityOutcome derives Succeeded from its
 * list of per-step AtomicOutcome entries, and AddEntityWizardStateMachineOutput derives the
 * created type and the jump to configuration from its list of EntityCreationInfo. Each test builds
 * these objects directly, with no wizard running, and asserts only on the derived properties.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Wizards
{
    /// <summary>
    /// The outcome of the add-entity wizard and the output it hands on.
    /// </summary>
    public class AddEntityOutcomeTests
    {
        [Fact]
        public void Outcome_SucceedsUnlessAStepFailed_AWarningIsNoFailure()
        {
            var outcome = new AddEntityOutcome();
            // The bool constructor stores true as a success, and as asserted below it stores false
            // as Result.Error. The second entry uses the Result overload to record a warning,
            // which still leaves Succeeded true.
            outcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(true, "created"));
            outcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(Result.Warning, "no custom field"));
            Assert.True(outcome.Succeeded);

            // One failed step is enough to turn Succeeded false, even though both earlier entries
            // passed.
            outcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false, "partition refused"));
            Assert.False(outcome.Succeeded);
            // Index 2 is the entry just added, so this confirms the false flag was stored as
            // Result.Error.
            Assert.Equal(Result.Error, outcome.AtomicOutcomes[2].Result);
        }

        [Fact]
        public void Output_TellsTheCreatedType_OnlyWhenAllAreOfOneType_AndJumpsOnlyToCreatedEntities()
        {
            var camera = new AddEntityWizardStateMachineOutput.EntityCreationInfo(Guid.NewGuid(), EntityType.Camera);
            var door = new AddEntityWizardStateMachineOutput.EntityCreationInfo(Guid.NewGuid(), EntityType.Door);

            // The same camera is listed twice. A single type gives CreatedEntityType Camera, and
            // CreatedEntityGuids keeps both duplicate guids in order rather than merging them.
            var cameras = new AddEntityWizardStateMachineOutput(true, new List<AddEntityWizardStateMachineOutput.EntityCreationInfo> { camera, camera }, false);
            Assert.Equal(EntityType.Camera, cameras.CreatedEntityType);
            Assert.True(cameras.JumpToConfiguration);
            Assert.Equal(new[] { camera.EntityGuid, camera.EntityGuid }, cameras.CreatedEntityGuids);

            var mixed = new AddEntityWizardStateMachineOutput(true, new List<AddEntityWizardStateMachineOutput.EntityCreationInfo> { camera, door }, false);
            // A camera and a door differ in type, so EntityType.None is reported instead of either
            // one.
            Assert.Equal(EntityType.None, mixed.CreatedEntityType);

            // The first and last arguments match the camera case, yet with an empty list
            // JumpToConfiguration is false and the type is None, because there is nothing to open.
            var none = new AddEntityWizardStateMachineOutput(true, new List<AddEntityWizardStateMachineOutput.EntityCreationInfo>(), false);
            Assert.False(none.JumpToConfiguration);
            Assert.Equal(EntityType.None, none.CreatedEntityType);
        }
    }
}
