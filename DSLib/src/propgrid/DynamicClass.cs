using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DSLib.com.lanmeno.dslib.form.propgrid
{
   /// <summary>
   /// A list of DynamicProperty items that presents itself to a property grid as an object whose
   /// properties are those items.
   /// </summary>
   public class DynamicClass : System.Collections.CollectionBase, ICustomTypeDescriptor
   {
       public void Add(DynamicProperty Value)
       {
           // Add a Property object to the collection.
           List.Add(Value);
       }

       /// <summary>
       /// Only the first property with a matching name is removed; an unknown name does nothing.
       /// </summary>
       public void Remove(string Name)
       {
           // Find and remove the specified Property object.
           foreach (DynamicProperty m in List)
               if (m.Name == Name)
               {
                   // Returning right after the removal keeps the foreach from going on over a
                   // changed list.
                   List.Remove(m);
                   return;
               }
       }

       public DynamicProperty this[int index]
       {
           get
           {
               // This is the Default Indexer.
               // As this class is inheriting from CollectionBase,
               // the Set/Get methods are already available,
               // we only need to cast the type.
               return (DynamicProperty)List[index];
           }
           set
           { this.List[index] = value; }
       }

       /// <summary>
       /// Return the Class Name.
       /// </summary>
       public String GetClassName()
       {
           return TypeDescriptor.GetClassName(this, true);
       }

       /// <summary>
       /// Return Attributes.
       /// </summary>
       public AttributeCollection GetAttributes()
       {
           return TypeDescriptor.GetAttributes(this, true);
       }

       /// <summary>
       /// Return Component Name.
       /// </summary>
       public String GetComponentName()
       {
           return TypeDescriptor.GetComponentName(this, true);
       }

       /// <summary>
       /// Return Type Converter.
       /// </summary>
       public TypeConverter GetConverter()
       {
           return TypeDescriptor.GetConverter(this, true);
       }

       /// <summary>
       /// Return Default EventDescriptor.
       /// </summary>
       public EventDescriptor GetDefaultEvent()
       {
           return TypeDescriptor.GetDefaultEvent(this, true);
       }

       /// <summary>
       /// Return Default Property Names.
       /// </summary>
       public PropertyDescriptor GetDefaultProperty()
       {
           return TypeDescriptor.GetDefaultProperty(this, true);
       }

       /// <summary>
       /// Return Editor
       /// </summary>
       public object GetEditor(Type editorBaseType)
       {
           return TypeDescriptor.GetEditor(this, editorBaseType, true);
       }

       /// <summary>
       /// Return Events.
       /// </summary>
       public EventDescriptorCollection GetEvents(Attribute[] attributes)
       {
           return TypeDescriptor.GetEvents(this, attributes, true);
       }

       /// <summary>
       /// Return Events.
       /// </summary>
       public EventDescriptorCollection GetEvents()
       {
           return TypeDescriptor.GetEvents(this, true);
       }

       /// <summary>
       /// Return Properties.
       /// </summary>
       public PropertyDescriptorCollection GetProperties(
                          Attribute[] attributes)
       {
           PropertyDescriptor[] array = new PropertyDescriptor[Count];

           for (int i = 0; i < Count; i++)
           {
               DynamicProperty myProperty = this[i];
               // Every descriptor gets the same attributes the grid passed in.
               array[i] = new DynamicPropertyDescriptor(ref myProperty, attributes);
           }
           PropertyDescriptorCollection ret = new PropertyDescriptorCollection(array);
           return ret;
       }

       /// <summary>
       /// Return Properties.
       /// via built-in method.
       /// </summary>
       public PropertyDescriptorCollection GetProperties()
       {
           return TypeDescriptor.GetProperties(this, true);
       }

       /// <summary>
       /// Return Property Owner.
       /// </summary>
       public object GetPropertyOwner(PropertyDescriptor pd)
       {
           return this;
       }
   }
}
