using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Enumerations;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter converts the GUID of an Entity into its corresponding 16X16 icon.
    /// </summary>
    [ValueConversion( typeof( Guid ), typeof( Image ) )]
    public class EntityToIconConverter : WorkspaceConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityToIconConverter"/> class.
        /// </summary>
        public EntityToIconConverter()
        {
            this.ShowStatus = true;
        }

        /// <summary>
        /// Whether to return a different result if the entity is
        /// in error or not been loaded from the server.
        /// </summary>
        public bool ShowStatus {get; set;}

        /// <summary>
        /// Conserts an Entity GUID into its corresponding 16X16 icon.
        /// The GUID can be an Entity GUID or an Entity ID.
        /// </summary>
        /// <param name="value">
        /// An GUID or an integer. The GUID must be an Entity.ReferenceGUID related to a valid Entity in the EntityManager. 
        /// The integer must be an Entity.EntityID related to a valid Entity in the EntityManager.
        /// </param>
        /// <param name="typeTarget">Not used.</param>
        /// <param name="parameter">If the <paramref name="value"/> is an entity ID instead of an entity GUID, this 
        /// parameter must be passed in as an Entityxx.ClassType</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The 16X16 image corresponding to the Entity represented by the input value.</returns>
        public override object Convert( object value, Type typeTarget, object parameter, CultureInfo culture )
        {
            if ( Proxy != null )
            {
                try
                {
                    Guid entityGuid = Guid.Empty;
                    if ( value is Guid )
                    {
                        entityGuid = (Guid)value;
                    }
                    else if ( value is int )
                    {
                        int entityID = (int)value;
                        if ( !( entityID < 0 ) )
                        {
                            IBOEntity entity;
                            if ( parameter is EntityType )
                            {
                                entity = Proxy.EntityManager.GetEntity<IBOEntity>( entityID, (EntityType)parameter, true );
                            }
                            else
                            {
                                entity = Proxy.EntityManager.GetEntity<IBOEntity>( entityID, true );
                            }
                            if ( entity != null )
                            {
                                entityGuid = entity.EntityGuid;
                            }
                        }
                    }

                    if( entityGuid != Guid.Empty )
                    {
                        return EntityImage.GetSmallImage( this.Proxy, entityGuid, this.ShowStatus );
                    }

                }
                catch 
                { }

            }
            if (DefaultIcon != Images.SmallImage.None)
            {
                return ImageProvider.GetImageSource(DefaultIcon);
            }
            return null;
        }


        public Images.SmallImage DefaultIcon { get; set; }
    }
}
