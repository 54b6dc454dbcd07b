/*
 * Builds an entity from an entity XML element by reflection. Deserialize resolves the type
 * attribute with Type.GetType, which throws if the type is not found. It constructs the type with
 * the handle and stage as constructor arguments, then assigns each child field element.
 * DeserializeField reads a field's value children and recurses into nested field elements for
 * non-primitive types.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace RalviRel.Fixels.World
{
	public class EntityDeserializer
	{
		XElement xmlElement;

		public EntityDeserializer(System.Xml.Linq.XElement xmlElement)
		{
			if (xmlElement.Name.LocalName != "entity")
			{
				throw new ArgumentException("Not a valid entity.");
			}
			this.xmlElement = xmlElement;
		}

		void DeserializeField( object obj, XElement field )
		{
			// Find the property or field with the given name.
			string memberName = field.Attribute( "name" ).Value;
			Type objectType = obj.GetType();
			// GetMember without binding flags finds only public members; a name matching no public
			// property or field is skipped without error.
			MemberInfo member = objectType.GetMember( memberName ).FirstOrDefault(
				m => m.MemberType == MemberTypes.Property || m.MemberType == MemberTypes.Field );

			if ( member != null )
			{
				var values = field.Elements( "value" );

				Type memberType;
				if ( member.MemberType == MemberTypes.Property )
					memberType = ( (PropertyInfo) member ).PropertyType;
				else
					memberType = ( (FieldInfo) member ).FieldType;

				object value;
				// Arrays get one element per value element, so zero values give an empty array.
				if ( memberType.IsArray )
				{
					Type elementType = memberType.GetElementType();
					Array array = Array.CreateInstance( elementType, values.Count() );
					int index = 0;

					if ( elementType.IsPrimitive || elementType == typeof( string ) )
					{
						foreach ( var item in values )
						{
							array.SetValue( Convert.ChangeType( item.Value, elementType, CultureInfo.InvariantCulture ), index++ );
						}
					}
					else
					{
						foreach ( var item in values )
						{
							var subFields = item.Elements( "field" );
							object element = Activator.CreateInstance( elementType );
							foreach ( var subField in subFields )
							{
								DeserializeField( element, subField );
							}
							array.SetValue( element, index++ );
						}
					}

					value = array;
				}
				else if ( memberType.IsPrimitive || memberType == typeof( string ) )
				{
					// Single values use only the first value element, and throw if there is none.
					// With the invariant culture, "2.5" converts to 2.5 for a float member in any
					// locale.
					value = Convert.ChangeType( values.ElementAt( 0 ).Value, memberType, CultureInfo.InvariantCulture );
				}
				else
				{
					var subFields = values.ElementAt( 0 ).Elements( "field" );
					// The type needs a parameterless constructor; sub-fields absent from the XML
					// keep their default values.
					value = Activator.CreateInstance( memberType );
					foreach ( var subField in subFields )
					{
						DeserializeField( value, subField );
					}
				}

				// Assign the value.
				if ( member.MemberType == MemberTypes.Property )
					( (PropertyInfo) member ).SetValue( obj, value, null );
				else
					( (FieldInfo) member ).SetValue( obj, value );
			}
		}

		public Entity Deserialize( EntityHandle handle, Stage world )
		{
			// Get the type of the entity.
			string typeName = xmlElement.Attribute( "type" ).Value;
			Type type = Type.GetType( typeName, true );

			Entity entity = (Entity) Activator.CreateInstance( type, new object[] { handle, world } );

			var fields = xmlElement.Elements( "field" );
			foreach ( var field in fields )
			{
				DeserializeField( entity, field );
			}

			return entity;
		}
	}
}
