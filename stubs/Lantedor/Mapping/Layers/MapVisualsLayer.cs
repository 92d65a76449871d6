// Stand-in for the map engine SDK (not available here): a layer of visuals (views of map objects, adorners) that the
// engine places at their locations; the user can show or hide it.
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Mapping.Layers
{
    public class MapVisualsLayer : IMapLayer, IDisposable
    {
        bool m_isDisplayed = true;

        /// <summary>
        /// Whether the user shows the layer; the layer manager tells when it changes.
        /// </summary>
        public bool IsDisplayed
        {
            get { return m_isDisplayed; }
            set
            {
                if (m_isDisplayed != value)
                {
                    m_isDisplayed = value;
                    if (value)
                    {
                        Show();
                    }
                    else
                    {
                        Hide();
                    }
                    IsDisplayedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsDisplayedChanged;

        public bool Contains(Visual visual)
        {
            return visual is UIElement element && Children.Contains(element);
        }

        public bool Contains(IMapObjectView view)
        {
            return Contains(view as Visual);
        }

        public virtual void AddVisual(Visual visual)
        {
            if (visual is UIElement element && !Children.Contains(element))
            {
                Children.Add(element);
                (visual as IMapObjectView)?.Reposition(MapEngine);
            }
        }

        public virtual void InsertChild(int index, IMapObjectView item)
        {
            if (item is UIElement element && !Children.Contains(element))
            {
                Children.Insert(Math.Min(Math.Max(index, 0), Children.Count), element);
                item.Reposition(MapEngine);
            }
        }

        public virtual void RemoveVisual(Visual visual)
        {
            if (visual is UIElement element)
            {
                Children.Remove(element);
            }
        }

        public virtual void Clear()
        {
            Children.Clear();
        }

        public override void Show()
        {
            if (m_isDisplayed)
            {
                base.Show();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
            }
        }
    }
}
