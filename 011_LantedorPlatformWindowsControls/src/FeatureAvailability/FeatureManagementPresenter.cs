/*
 * Builds a two-level tree of switchable features for display and keeps each feature's checked
 * state in step with the shared FeatureAvailabilityManager singleton. LoadFeatures rebuilds the
 * list by reflecting over the public fields of FeaturesGuid: each field that carries exactly one
 * FeatureAttributes becomes a Feature, and the fields its attribute names as children are nested
 * under it. It then optionally appends a fixed set of hidden features and sorts the top level by
 * name. ChangeAvailability passes a toggle between a parent and its children before recording it
 * for the target. In default mode each Feature constructor writes its initial value to the
 * manager, and GetFeatures calls Save once at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Privileges;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.FeatureAvailability
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// A presenter for the Feature Management functionality
    /// </summary>
    public class FeatureManagementPresenter : DependencyObject
    {
        #region Feature

        /// <summary>
        /// The description of each feature
        /// </summary>
        public class Feature : DependencyObject
        {
            #region Public Properties

            /// <summary>
            /// The backing dependency property for Description
            /// </summary>
            public static readonly DependencyProperty DescriptionProperty =
                DependencyProperty.Register(
                    "Description",
                    typeof(string),
                    typeof(Feature));

            /// <summary>
            /// The backing dependency property for FeatureGUID
            /// </summary>
            public static readonly DependencyProperty FeatureGuidProperty =
                DependencyProperty.Register(
                    "FeatureGuid",
                    typeof(Guid),
                    typeof(Feature));

            /// <summary>
            /// The backing dependency property for Image
            /// </summary>
            public static readonly DependencyProperty ImageProperty =
                DependencyProperty.Register(
                    "Image",
                    typeof(string),
                    typeof(Feature));

            /// <summary>
            /// The backing dependency property for IsChecked
            /// </summary>
            public static readonly DependencyProperty IsCheckedProperty =
                DependencyProperty.Register(
                    "IsChecked",
                    typeof(bool),
                    typeof(Feature),
                    new UIPropertyMetadata(true));

            /// <summary>
            /// The backing dependency property for Name
            /// </summary>
            public static readonly DependencyProperty NameProperty =
                DependencyProperty.Register(
                    "Name",
                    typeof(string),
                    typeof(Feature));

            /// <summary>
            /// Mutated only through AddChildren; callers see it through the read-only Children
            /// wrapper, which reflects every later addition.
            /// </summary>
            private readonly ObservableCollection<Feature> m_children = new ObservableCollection<Feature>();

            /// <summary>
            /// The feature children
            /// </summary>
            public ReadOnlyObservableCollection<Feature> Children { get; }

            /// <summary>
            /// Gets/sets the description of the feature
            /// </summary>
            public string Description
            {
                get
                {
                    return (string)GetValue(DescriptionProperty);
                }
                set
                {
                    SetValue(DescriptionProperty, value);
                }
            }

            /// <summary>
            /// Gets/ sets the GUID
            /// </summary>
            public Guid FeatureGuid
            {
                get
                {
                    return (Guid)GetValue(FeatureGuidProperty);
                }
                set
                {
                    SetValue(FeatureGuidProperty, value);
                }
            }

            /// <summary>
            /// Gets/sets the image
            /// </summary>
            public string Image
            {
                get
                {
                    return (string)GetValue(ImageProperty);
                }
                set
                {
                    SetValue(ImageProperty, value);
                }
            }

            /// <summary>
            /// Gets/sets if the feature is checked
            /// </summary>
            public bool IsChecked
            {
                get
                {
                    // Defaults to true from the property metadata, but both parameterised
                    // constructors overwrite it, so the default only holds for features built with
                    // the parameterless constructor.
                    return (bool)GetValue(IsCheckedProperty);
                }
                set
                {
                    SetValue(IsCheckedProperty, value);
                }
            }

            /// <summary>
            /// Gets/sets the name of the feature
            /// </summary>
            public string Name
            {
                get
                {
                    return (string)GetValue(NameProperty);
                }
                set
                {
                    SetValue(NameProperty, value);
                }
            }

            #endregion

            #region Constructors

            /// <summary>
            /// The default constructor
            /// </summary>
            public Feature()
            {
                // Both other constructors chain to this one through this(), so Children is never
                // null on any Feature.
                Children = new ReadOnlyObservableCollection<Feature>(m_children);
            }

            /// <summary>
            /// Constructor with parameters
            /// </summary>
            public Feature(string name, string description, string image, Guid featureGuid) : this()
            {
                Name = name;
                Image = image;
                FeatureGuid = featureGuid;
                Description = description;
                // This constructor only reads availability from the manager and writes nothing
                // back, so building a feature this way has no side effect on the manager.
                IsChecked = FeatureAvailabilityManager.Instance.IsAvailable(featureGuid);
            }

            /// <summary>
            /// Constructor with parameters
            /// </summary>
            public Feature(string name, string description, string image, Guid featureGuid, bool isChecked) : this()
            {
                Name = name;
                Image = image;
                FeatureGuid = featureGuid;
                IsChecked = isChecked;
                Description = description;
                // This constructor writes isChecked into the manager as soon as the feature is
                // built. The value is only saved when Save is later called, as GetFeatures does in
                // default mode.
                FeatureAvailabilityManager.Instance.ChangeAvailability(FeatureGuid, isChecked);
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Adds a new child feature
            /// </summary>
            public void AddChildren(Feature feature)
            {
                // Children are nested only one level deep by GetFeatures, and ChangeAvailability
                // only walks parents and their direct children.
                m_children.Add(feature);
            }

            #endregion
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Exposed only through the read-only FeatureList wrapper, so bound views can observe Add,
        /// Clear and Sort while only this presenter changes the contents.
        /// </summary>
        private readonly SortableObservableCollection<Feature> m_featureList = new SortableObservableCollection<Feature>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/sets whether or not to load the hidden features
        /// </summary>
        public bool LoadHiddenFeatures
        {
            get;
            set;
        }

        /// <summary>
        /// The feature list
        /// </summary>
        public ReadOnlyObservableCollection<Feature> FeatureList { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor
        /// </summary>
        public FeatureManagementPresenter()
        {
            // The wrapper is created once over the backing collection, so it stays valid across
            // every Clear and reload done by LoadFeatures.
            FeatureList = new ReadOnlyObservableCollection<Feature>(m_featureList);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the new availability for the selected feature
        /// </summary>
        /// <param name="featureGuid">The feature's GUID</param>
        /// <param name="isAvailable">True if the feature is available</param>
        public void ChangeAvailability(Guid featureGuid, bool isAvailable)
        {
            // Only top-level entries are scanned. For example, with parent P holding children A
            // and B, ChangeAvailability(A, true) skips the first branch, finds A in the second
            // child loop, and marks P available and checked; A itself is recorded at the end.
            foreach (var parentFeature in m_featureList)
            {
                //Reset parent when off and is target parent
                if (!isAvailable && parentFeature.FeatureGuid == featureGuid && parentFeature.Children.Count > 0)
                {
                    foreach (var childFeature in parentFeature.Children)
                    {
                        FeatureAvailabilityManager.Instance.ChangeAvailability(childFeature.FeatureGuid, false);
                        childFeature.IsChecked = false;
                    }
                }

                //Change child 
                if (isAvailable && parentFeature.Children.Count > 0)
                {
                    foreach (var childFeature in parentFeature.Children)
                    {
                        // This depends on the parent's IsChecked already being true when the
                        // method runs. If it is still false, turning the parent on does not
                        // cascade to its children.
                        if (parentFeature.IsChecked && parentFeature.FeatureGuid == featureGuid)
                        {
                            FeatureAvailabilityManager.Instance.ChangeAvailability(childFeature.FeatureGuid, true);
                            childFeature.IsChecked = true;
                        }   
                    }
                    // This runs on every parent whenever something is turned on, so turning on any
                    // child also forces its parent on.
                    foreach (var childFeature in parentFeature.Children)
                    {
                        if (childFeature.FeatureGuid == featureGuid)
                        {
                            FeatureAvailabilityManager.Instance.ChangeAvailability(parentFeature.FeatureGuid, true);
                            parentFeature.IsChecked = true;
                        }
                    }
                }
            }

            // The target is recorded last, after the cascade, and this happens even when the GUID
            // matches no listed feature. This method never sets the target's own IsChecked.
            FeatureAvailabilityManager.Instance.ChangeAvailability(featureGuid, isAvailable);
        }

        /// <summary>
        /// Loads the features needed for list
        /// </summary>
        public void LoadFeatures(bool shouldInitializeToDefault)
        {
            // Defaults are applied only when the caller asks for them and the manager also reports
            // a fixed feature GUID as available. Otherwise every feature simply reads its current
            // availability.
            GetFeatures(shouldInitializeToDefault && FeatureAvailabilityManager.Instance.IsAvailable("10402F15-FA8C-4274-B81E-515B393A04FE"));

            // Hidden features are appended only in non-default mode when LoadHiddenFeatures is
            // set. They skip GetFeatures, so they get no license check and no children, and they
            // use the reading constructor, so nothing is written to the manager.
            if (!shouldInitializeToDefault && LoadHiddenFeatures)
            {
                m_featureList.Add(new Feature(
                    "AdvanceSearch",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Search_QueryBuilder),
                    new Guid("CCAE7CF2-F837-4CDD-85E9-4DE1EF55FCA9")));

                m_featureList.Add(new Feature(
                    "NetworkInterfaceConfiguration",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.SetupTask_ServerNetworkConfig),
                    new Guid("9DE81582-7A8F-4C4F-AF7A-9D44B947C502")));

                m_featureList.Add(new Feature(
                    "ViewApplications",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.AppApplication),
                    new Guid("5CBCA5EB-5E4F-4C04-A5DD-B459CFB50F7B")));

                m_featureList.Add(new Feature(
                    "ViewRoles",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EntityType_Role),
                    new Guid("7F81A431-EEA7-4392-BBD7-1601C2BBCD8B")));

                m_featureList.Add(new Feature(
                    "ViewSchedules",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EntityType_Schedule),
                    new Guid("22FF6D50-71BF-4E32-8961-904AAB1A02AF")));

                m_featureList.Add(new Feature(
                    "ViewNetworks",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.SetupTask_ServerNetworkConfig),
                    new Guid("923DE1DD-E5EF-4396-9F03-9B7E7ED55352")));

                m_featureList.Add(new Feature(
                    "ViewLicenseInformations",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EntityType_LicenseInformation),
                    new Guid("8501AB32-4592-4170-9E93-465C90955DF8")));

                m_featureList.Add(new Feature(
                    "VideoAnalytics",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Search_QueryBuilder),
                    new Guid("8F3D8354-C176-4E10-95CC-6A473C860875")));

                m_featureList.Add(new Feature(
                    "CameraBlocking",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.AlarmAlarm),
                    new Guid("B9D54698-EF67-42E4-BBAB-16A4409DE9E4")));

                m_featureList.Add(new Feature(
                    "ArchivingEvents",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EventEvent),
                    new Guid("80446DDB-1A73-4A36-B272-5B48691981D7")));

                m_featureList.Add(new Feature(
                    "PlaybackSourceSelection",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.VideoCameraArchiver),
                    new Guid("DA59FB01-D840-4505-9290-4984B137821C")));

                m_featureList.Add(new Feature(
                    "Fast access control",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EntityType_AccessControlRoute),
                    new Guid("0210E4CE-0C47-4E7F-A20A-0872D443A00B")));

                m_featureList.Add(new Feature(
                    "TemporaryCardholderAccess",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EntityType_CardHolder),
                    new Guid("335094A7-7F14-464F-9216-64A20E434042")));

                m_featureList.Add(new Feature(
                    "DESFireXML Tool",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.EventCredentialSequenceNumberUpdated),
                    new Guid("D3F383DD-50D9-4925-AF04-8B6863AE3695")));

                m_featureList.Add(new Feature(
                    "AudioAnalytics",
                    "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Search_QueryBuilder),
                    new Guid("580A1918-559D-4BC6-A800-3F0766F88542")));
            }

            // Sorting runs after the hidden entries are appended, so they are interleaved with the
            // rest by name. Names from GetFeatures are localized strings, so the order depends on
            // the language. Children are not sorted.
            m_featureList.Sort(c => c.Name, System.ComponentModel.ListSortDirection.Ascending);
        }

        #endregion

        #region Tools

        /// <summary>
        /// Creates the features with its subfeatures and adds it to m_featuresList
        /// </summary>
        /// <param name="isApplianceDefault">Whether the appliance is default or not</param>
        private void GetFeatures(bool isApplianceDefault)
        {
            // Clearing first makes repeated LoadFeatures calls rebuild the list instead of
            // duplicating entries. This also drops hidden features appended by an earlier call.
            m_featureList.Clear();

            // Collects the GUIDs of every feature nested as a child and every top-level entry, so
            // that neither is added to the top level again later in the loop.
            var alreadyAdded = new List<Guid>();

            // Every public field is enumerated twice, once as a candidate parent and once inside
            // the loop as a candidate child, so the work grows with the square of the field count.
            var featureFields = typeof(FeaturesGuid).GetFields();

            foreach (var featureField in featureFields)
            {
                // The fields are read as static, since no instance is passed. Each value's string
                // form must parse as a Guid, or the Guid constructor throws a FormatException.
                var tempFieldValue = featureField.GetValue(null).ToString();
                var tempFeatureGuid = new Guid(tempFieldValue);
                // Fields with no FeatureAttributes, or with more than one, are skipped entirely
                // and never appear in the list.
                if (featureField.GetCustomAttributes(typeof(FeatureAttributes), false) is FeatureAttributes[] attributesArray && attributesArray.Length == 1)
                {
                    var attribute = attributesArray[0];
                    var feature = GenerateFeature(isApplianceDefault, attribute, tempFeatureGuid);

                    foreach (var featureField2 in featureFields)
                    {
                        // Children are matched by comparing each field value's string form with
                        // attribute.Children, so the entries must match that string form exactly.
                        if (attribute.Children.Contains(featureField2.GetValue(null).ToString()))
                        {
                            if (featureField2.GetCustomAttributes(typeof(FeatureAttributes), false) is FeatureAttributes[] attributesArray2 && attributesArray2.Length == 1)
                            {
                                var attribute2 = attributesArray2[0];
                                var tempFieldValue2 = featureField2.GetValue(null).ToString();
                                var tempFeatureGuid2 = new Guid(tempFieldValue2);
                                // A child's own LicenseCheck is not consulted here. In default
                                // mode, building the child already writes its initial value to the
                                // manager.
                                var feature2 = GenerateFeature(isApplianceDefault, attribute2, tempFeatureGuid2);
                                feature.AddChildren(feature2);

                                // The child is recorded even when its parent later fails the
                                // license check, so that child cannot then appear at the top level
                                // on its own.
                                alreadyAdded.Add(feature2.FeatureGuid);
                            }
                        }
                    }

                    // A parent is listed only when it has no LicenseCheck or the manager reports
                    // that check as available. The feature was already built above, so in default
                    // mode its value has been written either way.
                    if (string.IsNullOrEmpty(attribute.LicenseCheck) || FeatureAvailabilityManager.Instance.IsAvailable(attribute.LicenseCheck))
                    {
                        // This skips features already nested as children of a parent processed
                        // earlier, and any GUID already added at the top level.
                        if (!alreadyAdded.Contains(tempFeatureGuid))
                        {
                            m_featureList.Add(feature);
                            alreadyAdded.Add(tempFeatureGuid);
                        }
                    }
                }
            }

            if (isApplianceDefault)
            {
                // Save is called only in default mode, after all initial values have been written.
                // In non-default mode this method writes nothing to the manager.
                FeatureAvailabilityManager.Instance.Save();
            }
        }

        /// <summary>
        /// Generates a feature
        /// </summary>
        private Feature GenerateFeature(bool isApplianceDefault, FeatureAttributes attribute, Guid featureGuid)
        {
            // The image comes from the attribute's Image value, converted to a URI string by
            // ImageProvider.
            var image = ImageProvider.GetImageUriString(attribute.Image);

            // In default mode the attribute's ApplianceInitialValue is used and written to the
            // manager. Otherwise the feature reads its current availability. Both paths localize
            // Name and Description through TLanguage.GetString.
            var feature = isApplianceDefault ? new Feature(
                    TLanguage.GetString(attribute.Name),
                    TLanguage.GetString(attribute.Description),
                    image, featureGuid, attribute.ApplianceInitialValue) :
                new Feature(
                    TLanguage.GetString(attribute.Name),
                    TLanguage.GetString(attribute.Description),
                    image, featureGuid);

            return feature;
        }

        #endregion
    }
}
