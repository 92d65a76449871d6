/*
 * Provides an abstract map item drawn as a WPF Polygon for entities that have an area rather than
 * a single point. InitializeShape builds the polygon from the map object's brushes, or a default
 * square when there is none. It raises PointsChanged before handing the shape to the base class,
 * and ArrangeOverride stretches the shape over the full arranged bounds.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Maps.MapObjects;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;


namespace Lantedor.Platform.Maps.Items
{
    public abstract class ShapedEntityItem : PolygonShapeItem, IPolygonItem 
    {
        #region Events & Attributes

        /// <summary>
        /// Occurs when [points changed].
        /// </summary>
        public event EventHandler PointsChanged;

        #endregion

        #region Constructors
        static ShapedEntityItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShapedEntityItem), new FrameworkPropertyMetadata(typeof(ShapedEntityItem)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapedEntityItem"/> class.
        /// </summary>
        /// <param name="entity">MOShape</param>
        protected ShapedEntityItem(MOPolygon entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Unlike the other constructors, this one does not chain to a base constructor with an
        /// argument. It assigns EntityId after the base default constructor has run.
        /// </summary>
        public ShapedEntityItem(Guid entityId)
        {
            this.EntityId = entityId;
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="ShapedEntityItem"/> class.
        /// </summary>
        protected ShapedEntityItem()
        {
        }


        #endregion

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
        /// </summary>
        /// <param name="arrangeBounds"> The size that this object should use to arrange its child elements. </param>
        /// <returns>
        /// The size that the element actually used to arrange its child elements.
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // After the base arrangement, the polygon is arranged at the origin with the full
            // given size, and that size is returned unchanged.
            base.ArrangeOverride(arrangeBounds);
            Shape.Arrange(new Rect(0, 0, arrangeBounds.Width, arrangeBounds.Height));
            return arrangeBounds;
        }
        /// <summary>
        /// Initializes the Shape and binds to events that will change the drawing or position.
        /// </summary>
        /// <param name="moShape">The shape.</param>
        protected override void InitializeShape(MOShape moShape)
        {
            if (moShape != null)
            {
                // The stroke thickness comes from the left border thickness only, so unequal
                // border sides are reduced to that one value. Points are not set in this branch.
                Shape = new Polygon
                    {
                        Fill = moShape.Background,
                        Stroke = moShape.BorderBrush,
                        StrokeThickness = moShape.BorderThickness.Left,
                    };
            }
            else
            {
                // Without a map object, the polygon is a default 100 by 100 square from (0,0) to
                // (100,100) styled from ShapeDefaultStyle.
                Shape = new Polygon
                {
                    Fill = ShapeDefaultStyle.Fill,
                    Stroke = ShapeDefaultStyle.Stroke,
                    StrokeThickness = ShapeDefaultStyle.StrokeThickness,
                    Points = new PointCollection(new List<Point> { new Point(0, 0), new Point( 100, 0 ),new Point( 100, 100 ), new Point (0,100)})
                };
                
            }
            // Listeners are notified before the base class receives the shape.
            OnPointsChanged();
            base.InitializeShape(moShape);
        }

        protected override void OnPointsChanged()
        {
            // Does nothing when no handler is attached.
            if (PointsChanged != null)
            {
                PointsChanged(this, EventArgs.Empty);
            }
        }
    }
}
