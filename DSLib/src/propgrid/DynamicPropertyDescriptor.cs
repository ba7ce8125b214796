/*
 * Adapts a DynamicProperty to PropertyDescriptor so a property grid can read and edit it. Every
 * getter forwards to the wrapped property, and SetValue writes through its Value setter, which
 * also updates the modified marker. The component argument is ignored throughout, because each
 * descriptor is bound to a single property when it is constructed. Reset is not offered, and
 * values are never reported as needing serialization.
 */
using System;
using System.ComponentModel;

namespace DSLib.com.lanmeno.dslib.form.propgrid
{
   #region DynamicPropertyDescriptor class.
   public class DynamicPropertyDescriptor : PropertyDescriptor
   {
       private DynamicProperty m_Property;

       /// <summary>
       /// Keeps the DynamicProperty object it is given, so grid edits reach that object; its Name
       /// is read for the base constructor, so it must be non-null.
       /// </summary>
       public DynamicPropertyDescriptor( ref DynamicProperty myProperty, Attribute[] attrs)
           : base(myProperty.Name, attrs)
       {
           m_Property = myProperty;
       }

       #region PropertyDescriptor specific.

       public override bool CanResetValue(object component)
       {
           return false;
       }

       public override Type ComponentType
       {
           // Both types come from the current value; a property whose value is null reports
           // object for them.
           get { return m_Property.Value == null ? typeof(object) : m_Property.Value.GetType(); }
       }

       public override object GetValue(object component)
       {
           return m_Property.Value;
       }

       public override string Description
       {
           get { return m_Property.Description; }
       }

       public override string Category
       {
           get { return m_Property.Category; }
       }

       public override string DisplayName
       {
           get { return m_Property.DisplayName; }
       }

       public override bool IsBrowsable
       {
           get { return m_Property.Browsable; }
       }

       public override bool IsReadOnly
       {
           get { return m_Property.ReadOnly; }
       }

       public override void ResetValue(object component)
       {
       }

       public override bool ShouldSerializeValue(object component)
       {
           return false;
       }

       public override void SetValue(object component, object value)
       {
           m_Property.Value = value;
       }

       /// <summary>
       /// Because the type follows the value, writing a string into a property that held an int
       /// makes later reads report string.
       /// </summary>
       public override Type PropertyType
       {
           get { return this.m_Property.Value == null ? typeof(object) : this.m_Property.Value.GetType(); }
       }

       #endregion
   }
   #endregion
}
