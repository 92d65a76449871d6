/*
 * Answers whether a GUID names an entity that the entity manager returns, as a bool for bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Reflection;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter to determine if a Guid is a valid entity
    /// </summary>
    [Obfuscation( Exclude = true, ApplyToMembers = true )]
    [ValueConversion( typeof( Guid ), typeof( bool ) )]
    public sealed class IsValidEntityGuidConverter : WorkspaceConverter
    {
        public override object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // The proxy check runs first, so before Initialize every value, even one that is not a
            // Guid, yields false instead of throwing.
            if( Proxy == null )
            {
                return false;
            }

            if( !( value is Guid ))
            {
                // Once a proxy is set, any value other than a Guid, including null, throws
                // ArgumentException.
                throw new System.ArgumentException( "The expected value is a Guid", "value" );
            }

            Guid guid = (Guid)value;
            var entity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>( guid );
            return entity != null;
        }
    }
}
