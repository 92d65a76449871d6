using System;
using System.Windows;
using System.Windows.Input;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Interaction logic for SelectPositionDlg.xaml
    /// </summary>
    public partial class SelectPositionDlg
    {
        private DropPinLayer m_dropPinLayer;
        private Point m_mousePosition;
        private LatLngRectangle? m_desiredViewArea;

        public static readonly DependencyProperty IsLocationSetProperty = DependencyProperty.Register(
            nameof(IsLocationSet),
            typeof(bool), typeof(SelectPositionDlg), new PropertyMetadata(false));
        public bool IsLocationSet
        {
            get { return (bool)GetValue(IsLocationSetProperty); }
            set { SetValue(IsLocationSetProperty, value); }
        }
        #region Public properties
        /// <summary>
        /// Get/Set the latitude coordinate
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Get/Set the longitude coordinate.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Gets/sets the view area of the view.
        /// </summary>
        public LatLngRectangle ViewArea
        {
            get { return m_map.ViewArea; }
            set
            {
                if (m_map != null && m_map.IsMapLoaded)
                {
                    m_map.ViewArea = value;
                }
                else
                {
                    m_desiredViewArea = value;
                }
            }
        }
        /// <summary>
        /// Gets the current coordinates based on the latitude and longitude values.
        /// </summary>
        private Coordinate CurrentCoordinates
        {
            get { return new Coordinate(Latitude, Longitude); }
        }
        #endregion

        #region Constructor
        public SelectPositionDlg()
        {
            this.InitializeComponent();
            FlowDirection = TLanguage.CultureFlowDirection;
        }
        #endregion

        #region Protected methods
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (m_dropPinLayer != null)
                    m_dropPinLayer.Dispose();

                if (m_map != null)
                {
                    m_map.PreviewMouseLeftButtonDown -= OnMapPreviewMouseLeftDown;
                    m_map.PreviewMouseLeftButtonUp -= OnMapPreviewLeftUp;
                    m_map.MapLoaded -= OnMapLoaded;
                    m_map.Dispose();
                }
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            RefreshCoordinates();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// invoked when a click is made on the "Cancel" button to close the window.
        /// </summary>
        /// <param name="sender">the object sending the event.</param>
        /// <param name="e">the parameters of the event</param>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// invoked when a click is made on the "OK" button to close the window.
        /// </summary>
        /// <param name="sender">the object sending the event.</param>
        /// <param name="e">the parameters of the event</param>
        private void OnButtonOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// event to know the map has been loaded.
        /// </summary>
        /// <param name="sender">the object sending the event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void OnMapLoaded(object sender, EventArgs e)
        {
            m_map.Focus();

            Action action = () =>
            {
                if (m_dropPinLayer == null)
                {
                    m_dropPinLayer = new DropPinLayer();
                    m_map.LayersManager.AddLayer(m_dropPinLayer, m_dropPinLayer.Id, m_dropPinLayer.DisplayName);

                    if (!CurrentCoordinates.IsEmpty)
                    {
                        m_dropPinLayer.Position = CurrentCoordinates;
                        IsLocationSet = true;
                    }
                }
                
                m_dropPinLayer.ReinitializeMapEngine();
                m_dropPinLayer.Initialize(m_map.MapEngine);

                if (CurrentCoordinates.IsEmpty && m_desiredViewArea.HasValue)
                {
                    m_map.ViewArea = m_desiredViewArea.Value;
                }
                else
                {
                    ApplyZoom(CurrentCoordinates);
                }

                m_dropPinLayer.IsPinVisible = !CurrentCoordinates.IsEmpty;
            };

            Dispatcher.BeginInvoke(action);
        }
        #endregion
        
        #region Public methods
        /// <inheritdoc/>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_map.Initialize(workspace);
            m_map.MapTool = MapToolType.Pan;
            m_map.PreviewMouseLeftButtonDown += OnMapPreviewMouseLeftDown;
            m_map.PreviewMouseLeftButtonUp += OnMapPreviewLeftUp;
        }

        /// <summary>
        /// This event manage the mouse left up on the map.
        /// </summary>
        /// <param name="sender">the object sending the event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void OnMapPreviewLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (m_dropPinLayer != null)
            {
                Point position = e.GetPosition(m_map);

                //Verify if the mouse was not moving
                if ((position - m_mousePosition).Length < 5)
                {
                    //This is a position click so we are ationg, otherwise, mouse just moved.
                    Coordinate coordinate = m_map.MapEngine.PixelToCoordinate(position);
                    m_dropPinLayer.Position = coordinate;
                    m_dropPinLayer.IsPinVisible = true;
                    IsLocationSet = true;
                }
            }
        }

        /// <summary>
        /// This event allow to get the first down position, 
        /// </summary>
        /// <param name="sender">the object sending the event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void OnMapPreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            m_mousePosition = e.GetPosition(m_map);
        }

        /// <summary>
        /// Apply a zoom out from the coordinates.
        /// </summary>
        /// <param name="coordinate">The coordinate that represent the center of the zoom out.</param>
        private void ApplyZoom(Coordinate coordinate)
        {
            m_map.ZoomOnCoordinate(coordinate);
        }

        /// <summary>
        /// refresh the display of the coordinates.
        /// </summary>
        private void RefreshCoordinates()
        {
            if (m_dropPinLayer != null)
            {
                Coordinate coordinates = m_dropPinLayer.Position;

                if (!coordinates.IsEmpty)
                {
                    Latitude = coordinates.Latitude;
                    Longitude = coordinates.Longitude;

                    m_dropPinLayer.IsPinVisible = true;
                }
                else
                {
                    m_dropPinLayer.IsPinVisible = false;
                }
            }

            IsLocationSet = !CurrentCoordinates.IsEmpty;
        }
        #endregion
    }
}
