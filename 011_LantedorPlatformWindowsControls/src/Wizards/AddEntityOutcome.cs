using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    /// <summary>
    /// Outcome of the AddEntityWizard operation
    /// </summary>
    public class AddEntityOutcome
    {
        #region Members

        private List<AtomicOutcome> m_oAtomicOutcomes = new List<AtomicOutcome>();
        private List<AddEntityWizardStateMachineOutput.EntityCreationInfo> m_oCreatedEntities = new List<AddEntityWizardStateMachineOutput.EntityCreationInfo>();

        #endregion Members

        #region Getters\Setters

        /// <summary>
        /// Store all the AtomicOutcomes resulting from an operation.
        /// </summary>
        public List<AtomicOutcome> AtomicOutcomes
        {
            get { return m_oAtomicOutcomes; }
        }
        /// <summary>
        /// Store all the created entities
        /// </summary>
        public List<AddEntityWizardStateMachineOutput.EntityCreationInfo> CreatedEntities
        {
            get { return m_oCreatedEntities; }
        }
        /// <summary>
        /// Returns succeeded if no AtomicOutcomes failed.
        /// </summary>
        public bool Succeeded
        {
            get
            {
                foreach (AtomicOutcome outcome in AtomicOutcomes)
                {
                    if (!outcome.Successful)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #endregion Getters\Setters

        /// <summary>
        /// Each operation done in a wizard can succeed or fail.
        /// One single operation that succeeded or failed will end up with an AtomicOutcome representing the result of that operation.
        /// </summary>
        public struct AtomicOutcome
        {
            #region Members

            private Result m_eResult;
            private string m_strDescription;

            #endregion Members

            #region Getters\Setters

            /// <summary>
            /// Description of the result
            /// </summary>
            public string Description { get { return m_strDescription; } }
            /// <summary>
            /// Result associated with the atomic operation
            /// </summary>
            public Result Result { get { return m_eResult; } }
            /// <summary>
            /// Indicates whether the atomic operation did not end in an error
            /// </summary>
            public bool Successful { get { return m_eResult != Result.Error; } }

            /// <summary>
            /// Icons items of an addition outcome list
            /// </summary>
            public ImageSource Icon
            {
                get
                {
                    switch (Result)
                    {
                        case Result.Ok:
                            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Success);
                        case Result.Error:
                            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Error);
                        case Result.Warning:
                            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Warning);
                        default:
                            break;
                    }
                    return null;
                }
            }

            #endregion Getters\Setters

            #region Constructors

            /// <summary>
            /// Atomic operation on the state machine.
            /// </summary>
            public AtomicOutcome(bool fSuccessful, int nResourceId)
                : this(fSuccessful, TLanguage.GetString(nResourceId))
            { }
            /// <summary>
            /// Atomic operation on the state machine.
            /// </summary>
            public AtomicOutcome(bool fSuccessful, string strDescription)
            {
                m_eResult = fSuccessful ? Result.Ok : Result.Error;
                m_strDescription = strDescription;
            }
            /// <summary>
            /// Atomic operation on the state machine.
            /// </summary>
            public AtomicOutcome(Result eResult, int nResourceId)
                : this(eResult, TLanguage.GetString(nResourceId))
            { }
            /// <summary>
            /// Atomic operation on the state machine.
            /// </summary>
            public AtomicOutcome(Result eResult, string strDescription)
            {
                m_eResult = eResult;
                m_strDescription = strDescription;
            }

            #endregion Constructors
        }
    }
}
