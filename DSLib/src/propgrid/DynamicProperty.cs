/*
 * Holds one named value with its grid metadata, a default and a sample. Setting Value compares the
 * new value with DefaultValue and records the result in isModify, which DisplayName shows as a
 * leading asterisk. Description appends the default and sample to the stored text.
 */
using System;
using System.ComponentModel;

namespace DSLib.com.lanmeno.dslib.form.propgrid
{
   public class DynamicProperty
   {
       protected string sName = string.Empty;
       protected bool bReadOnly;
       private string sDescription = string.Empty;
       private bool bBrowsable = true;
       private string sCategory = string.Empty;
       private string sDisplayName = string.Empty;

       public bool isModify = false;

       protected object objValue;
       protected object objDefaultValue;
       protected object objSample;

       /// <summary>
       /// The value is stored in the field without going through Value, so isModify stays false
       /// here; DisplayName starts out equal to the name.
       /// </summary>
       public DynamicProperty(string sName, object value,
           bool bReadOnly, bool bBrowsable)
       {
           this.sName = sName;
           this.objValue = value;
           this.bReadOnly = bReadOnly;
           this.bBrowsable = bBrowsable;
           sDisplayName = sName;
       }

       public DynamicProperty()
       {
       }

       public string Description
       {
           get
           {
               // A null default or sample adds nothing between its brackets, so a default of 5
               // with no sample leaves the second bracket empty.
               return sDescription + "\n\n[預設值:" + objDefaultValue + "][範例:" + objSample + "]";
           }
           set
           {
               sDescription = value;
           }
       }

       public string Category
       {
           get { return sCategory; }
           set { sCategory = value; }
       }

       public string DisplayName
       {
           // With sDisplayName "Port" and isModify true, the grid shows "*Port".
           get { return (isModify?"*":"")+sDisplayName; }
           set { sDisplayName = value; }
       }

       public bool ReadOnly
       {
           get { return bReadOnly; }
           set { bReadOnly = value; }
       }

       public string Name
       {
           get { return sName; }
           set { sName = value; }
       }

       public bool Browsable
       {
           get { return bBrowsable; }
           set { bBrowsable = value; }
       }

       public object Value
       {
           get { return objValue; }
           set
           {
               objValue = value;
               // The new value is compared with the default; either may be null.
               if (object.Equals(objValue, objDefaultValue))
               {
                   // A default of 10 with a new value of 10 gives false, but the string "10" gives
                   // true, because object.Equals does not convert between types.
                   isModify = false;
               }
               else
               {
                   isModify = true;
               }
           }
       }

       public object DefaultValue
       {
           get { return objDefaultValue; }
           // Changing the default does not recompute isModify; only the Value setter updates it.
           set { objDefaultValue = value; }
       }
   }
}
