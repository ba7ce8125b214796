// Stand-in for the ObjectListView library (BrightIdeasSoftware): a column that reads its cells
// from the model objects, by member name (AspectName) or by a getter, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVColumn : ColumnHeader
    {
        public OLVColumn()
        {
            IsVisible = true;
            Sortable = true;
            IsEditable = true;
            ShowTextInHeader = true;
            MinimumWidth = -1;
            MaximumWidth = -1;
        }

        /// <summary>
        /// Name of a property, field or parameterless method of the model whose value the column
        /// shows; dots walk into members ("Parent.Name"). Empty shows nothing.
        /// </summary>
        public string AspectName { get; set; }
        public AspectGetterDelegate AspectGetter { get; set; }
        public AspectPutterDelegate AspectPutter { get; set; }
        public AspectToStringConverterDelegate AspectToStringConverter { get; set; }
        public ImageGetterDelegate ImageGetter { get; set; }
        public GroupKeyGetterDelegate GroupKeyGetter { get; set; }
        public GroupKeyToTitleConverterDelegate GroupKeyToTitleConverter { get; set; }

        /// <summary>The cell shows a check box ticked by the (bool) value.</summary>
        public bool CheckBoxes { get; set; }
        /// <summary>A click on the check box writes the flipped value back (AspectPutter or AspectName).</summary>
        public bool IsEditable { get; set; }
        /// <summary>The column takes the width the other columns leave free.</summary>
        public bool FillsFreeSpace { get; set; }
        /// <summary>A hidden column stays in AllColumns but not in Columns.</summary>
        public bool IsVisible { get; set; }
        /// <summary>A click on the header sorts the list by this column.</summary>
        public bool Sortable { get; set; }
        /// <summary>Rows are grouped by the first letter of the cell text.</summary>
        public bool UseInitialLetterForGroup { get; set; }
        /// <summary>-1: no limit.</summary>
        public int MinimumWidth { get; set; }
        /// <summary>-1: no limit.</summary>
        public int MaximumWidth { get; set; }
        /// <summary>Alignment of the header's text; null follows TextAlign.</summary>
        public HorizontalAlignment? HeaderTextAlign { get; set; }
        /// <summary>Key of the image in the list's SmallImageList drawn in the header.</summary>
        public string HeaderImageKey { get; set; }
        public bool ShowTextInHeader { get; set; }
        /// <summary>Shown while the mouse is over the header.</summary>
        public string ToolTipText { get; set; }

        /// <summary>
        /// Groups rows by ranges of the value: a value below values[0] falls into descriptions[0],
        /// below values[1] into descriptions[1], and so on; a value at or above the last limit into
        /// the last description. descriptions has one more entry than values.
        /// </summary>
        public void MakeGroupies<T>(T[] values, string[] descriptions)
        {
            if (values.Length + 1 != descriptions.Length)
                throw new ArgumentException("descriptions must have one more element than values");
            Comparer<T> comparer = Comparer<T>.Default;
            GroupKeyGetter = delegate (object row)
            {
                object aspect = GetValue(row);
                if (aspect == null)
                    return 0;
                T value = aspect is T ? (T)aspect : (T)Convert.ChangeType(aspect, typeof(T), CultureInfo.InvariantCulture);
                for (int i = 0; i < values.Length; i++)
                {
                    if (comparer.Compare(value, values[i]) < 0)
                        return i;
                }
                return values.Length;
            };
            GroupKeyToTitleConverter = delegate (object key)
            {
                return descriptions[(int)key];
            };
        }

        internal object GetValue(object rowObject)
        {
            if (AspectGetter != null)
                return AspectGetter(rowObject);
            return Munger.GetValue(rowObject, AspectName);
        }

        internal string ValueToString(object value)
        {
            if (AspectToStringConverter != null)
                return AspectToStringConverter(value) ?? "";
            if (value == null)
                return "";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        internal string GetStringValue(object rowObject)
        {
            try
            {
                return ValueToString(GetValue(rowObject));
            }
            catch (MissingMemberException ex)
            {
                return ex.Message;
            }
        }

        internal void PutValue(object rowObject, object newValue)
        {
            if (AspectPutter != null)
                AspectPutter(rowObject, newValue);
            else
                Munger.PutValue(rowObject, AspectName, newValue);
        }

        internal bool CanPutValue
        {
            get { return AspectPutter != null || !string.IsNullOrEmpty(AspectName); }
        }

        internal object GetGroupKey(object rowObject)
        {
            if (GroupKeyGetter != null)
                return GroupKeyGetter(rowObject);
            if (UseInitialLetterForGroup)
            {
                string text = GetStringValue(rowObject);
                return text.Length == 0 ? "" : text.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture);
            }
            return GetValue(rowObject);
        }

        internal string GetGroupTitle(object groupKey)
        {
            if (GroupKeyToTitleConverter != null)
                return GroupKeyToTitleConverter(groupKey) ?? "";
            // A key that is the cell's own value is titled as the cell shows it.
            if (GroupKeyGetter == null && !UseInitialLetterForGroup)
                return ValueToString(groupKey);
            return groupKey == null ? "" : Convert.ToString(groupKey, CultureInfo.CurrentCulture);
        }

        internal object GetImage(object rowObject)
        {
            return ImageGetter == null ? null : ImageGetter(rowObject);
        }
    }

    /// <summary>Reads and writes a model's member by name, with the lookups cached per type.</summary>
    internal static class Munger
    {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly Dictionary<string, Func<object, object>> getters = new Dictionary<string, Func<object, object>>();

        public static object GetValue(object model, string aspectName)
        {
            if (model == null || string.IsNullOrEmpty(aspectName))
                return null;
            object value = model;
            foreach (string part in aspectName.Split('.'))
            {
                if (value == null)
                    return null;
                value = GetPart(value, part);
            }
            return value;
        }

        private static object GetPart(object target, string name)
        {
            // Rows of a data source (DataRowView) describe their columns through TypeDescriptor.
            if (target is ICustomTypeDescriptor)
            {
                PropertyDescriptor pd = TypeDescriptor.GetProperties(target).Find(name, true);
                if (pd != null)
                    return pd.GetValue(target);
            }
            Type type = target.GetType();
            string key = type.AssemblyQualifiedName + "|" + name;
            Func<object, object> getter;
            lock (getters)
            {
                if (!getters.TryGetValue(key, out getter))
                {
                    getter = MakeGetter(type, name);
                    getters[key] = getter;
                }
            }
            if (getter == null)
                throw new MissingMemberException(string.Format(
                    "'{0}' is not a parameterless method, property or field of type '{1}'", name, type));
            return getter(target);
        }

        private static Func<object, object> MakeGetter(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name, Flags, null, null, Type.EmptyTypes, null);
            if (property != null && property.CanRead)
                return o => property.GetValue(o, null);
            FieldInfo field = type.GetField(name, Flags);
            if (field != null)
                return o => field.GetValue(o);
            MethodInfo method = type.GetMethod(name, Flags, null, Type.EmptyTypes, null);
            if (method != null && method.ReturnType != typeof(void))
                return o => method.Invoke(o, null);
            return null;
        }

        public static void PutValue(object model, string aspectName, object newValue)
        {
            if (model == null || string.IsNullOrEmpty(aspectName))
                return;
            int dot = aspectName.LastIndexOf('.');
            object target = dot < 0 ? model : GetValue(model, aspectName.Substring(0, dot));
            string name = dot < 0 ? aspectName : aspectName.Substring(dot + 1);
            if (target == null)
                return;
            if (target is ICustomTypeDescriptor)
            {
                PropertyDescriptor pd = TypeDescriptor.GetProperties(target).Find(name, true);
                if (pd != null && !pd.IsReadOnly)
                {
                    pd.SetValue(target, newValue);
                    return;
                }
            }
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(name, Flags, null, null, Type.EmptyTypes, null);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, newValue, null);
                return;
            }
            FieldInfo field = type.GetField(name, Flags);
            if (field != null && !field.IsInitOnly)
            {
                field.SetValue(target, newValue);
                return;
            }
            throw new MissingMemberException(string.Format(
                "'{0}' is not a writable property or field of type '{1}'", name, type));
        }
    }
}
