using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI.WebControls;
using System.Net.Mail;
using System.Reflection;
using System.Data;

namespace RentaVan.Web.Controls
{
    /// <summary>
    /// This class provides some function support to other class in this package.  
    /// </summary>
    /// <remarks>
    /// Do not use it for any other purpose.
    /// </remarks>
    internal sealed class Utilities
    {
        /// <summary>        
        /// Returns a list the values of property of items specified by name of an IEnumerable collection
        /// </summary>
        /// <remarks>
        /// <para>
        ///     If the list is null or empty, this method returns an empty list.
        /// </para>
        /// <para>
        ///     If the property cannot be accessed for any reason, an exception is raised.
        ///     If the property 's value is not compatible with the T type, an exception is raised.  
        /// </para>
        /// </remarks>        
        public static List<T> GetProperty<T>(IEnumerable list, string propName)
        {
            List<T> vals = new List<T>();
            // The property is looked up once from the first item, so every item must have that
            // property.
            PropertyInfo propInfo = null;
            if (!IsEmptyList(list))
            {                
                foreach (object item in list)
                {
                    if (propInfo == null)
                        propInfo = item.GetType().GetProperty(propName);                    
                    vals.Add((T)propInfo.GetValue(item,null));
                }
            }
            return vals;
        }

        /// <summary>
        /// Works for any IEnumerable by trying to start enumeration, so an empty string also counts
        /// as empty.
        /// </summary>
        public static bool IsEmptyList(IEnumerable value)
        {
            return value == null || !value.GetEnumerator().MoveNext();
        }

        /// <summary>
        /// Whitespace-only counts as empty.
        /// </summary>
        public static bool IsEmptyString(string value)
        {
            return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
        }


        /// <summary>
        /// indicate whether the value of text parameter is one of value in values parameter. 
        /// The comparison is not case-sensitive.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static bool StringEqualInValues(string text, string[] values)
        {
            return StringEqualInValues(text, values, true);
        }



        /// <summary>
        /// indicate whether the value of text parameter is one of value in values parameter
        /// </summary>
        /// <param name="text"></param>
        /// <param name="values"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        /// <remarks>
        /// the comparison of text and a certain element in values array is carried out by string.Compare method.
        /// </remarks>
        public static bool StringEqualInValues(string text, string[] values, bool ignoreCase)
        {
            if (IsEmptyString(text) || IsEmptyList(values))
                return false;

            bool equalFlag = false;
            // The comparison result is set after each step and checked before the next, so the
            // loop stops at the first match. ("a", {"B","A"}) with ignoreCase stops after the
            // second element.
            for (int i = 0; i < values.Length && !equalFlag; equalFlag = string.Compare(text, values[i], ignoreCase) == 0, i++);
            return equalFlag;
        }        
    }


    /// <summary>
    /// Key is null when the grid had no data keys or the index was outside them.
    /// </summary>
    public class GridViewRowClickArgs : EventArgs
    {
        public readonly DataKey Key;
        public readonly int RowIndex;
        public GridViewRowClickArgs(int rowIndex, DataKey key)
        {
            RowIndex = rowIndex;
            Key = key;
        }
    }

    public class GridViewDeleteRowsEventArgs : EventArgs
    {        
        public readonly List<object> Keys;        
        public GridViewDeleteRowsEventArgs(List<object> keys)
        {
            // Null or empty becomes a new list so handlers never see null. Otherwise the list
            // passed in is stored itself, so changing Keys changes that list.
            Keys = Utilities.IsEmptyList(keys) ? new List<object>() : keys;                
        }        
    }

    /// <summary>
    /// Adds the action name posted as the middle part of "ACT$name$row".
    /// </summary>
    public class GridViewActionClickArgs : GridViewRowClickArgs
    {
        public readonly string ActionName;
        public GridViewActionClickArgs(int rowIndex, DataKey key,string actionName):
            base(rowIndex,key)
        {
            ActionName = actionName;
        }
    }
}
