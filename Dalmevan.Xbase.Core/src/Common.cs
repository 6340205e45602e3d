using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

namespace Dalmevan.Xbase.Core
{
    /// <summary>
    /// Class <c>Common</c> is does object to datarow conversions.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Holds no state; every member is static, so an instance is never needed.
        /// </summary>
        public Common()
        {
        }
        /// <summary>
        /// For a target object return it's class name.
        /// </summary>
        public static string GetClassName(object target)
        {
            // Only the short type name is used, without the namespace, so two classes with the
            // same name in different namespaces map to the same table.
            Type type = target.GetType();
            return type.Name;
        }
        /// <summary>
        /// For a target object return all its property names. 
        /// </summary>
        public static string[] GetPropertyList(object target)
        {
            Type type = target.GetType();
            // Every helper below reads GetProperties on the same type, and the arrays they return
            // are matched by index. Name, value and type at position i must describe the same
            // property.
            PropertyInfo[] properties = type.GetProperties();
            string[] names = new string[properties.Length];
            
            for (int i = 0; i < names.Length; i++)
                names[i] = properties[i].Name;
            
            return names;
        }
        /// <summary>
        /// For a target object return all its property values.
        /// </summary>
        public static object[] GetValueList(object target)
        {
            Type type = target.GetType();
            PropertyInfo[] properties = type.GetProperties();
            object[] values = new object[properties.Length];

            for (int i = 0; i < values.Length; i++)
            {     
                // The empty argument array suits properties without index parameters only.
                values[i] =  properties[i].GetValue(target,new object[0]);
            }

            return values;
        }
        /// <summary>
        /// For a target object return all its property types.
        /// </summary>
        public static Type[] GetTypeList(object target)
        {
            Type type = target.GetType();
            PropertyInfo[] properties = type.GetProperties();
            Type[] types = new Type[properties.Length];

            for (int i = 0; i < types.Length; i++)
                types[i] = properties[i].PropertyType;

            return types;
        }
        /// <summary>
        /// Create a DataTable to staore target class.
        /// </summary>
        public static void CreateTable(string[] columns, Type[] types, 
            string TableName,DataSet SRC)
        {
            DataTable temp = new DataTable(TableName);

            // Columns are added in property order, so column i holds property i. AddRow relies on
            // this.
            for (int i = 0; i < columns.Length; i++)
                temp.Columns.Add(columns[i],types[i]);

            // Throws if the DataSet already has a table with this name.
            SRC.Tables.Add(temp);
                                                        
        }
        /// <summary>
        /// Delete a DataTable.
        /// </summary>
        public static void DeleteTable(string TableName,DataSet SRC)
        {
            SRC.Tables.Remove(TableName);
        }
        /// <summary>
        /// Modify a DataTable's Columns.
        /// </summary>
        public static void AddColumns(string TableName, string Column,
            DataSet SRC) 
        {
            SRC.Tables[TableName].Columns.Add(Column);
        }
        /// <summary>
        /// Adds data object to correct data table.
        /// </summary>
        public static void AddRow(DataSet SRC, object data)
        {
            // Rows.Add with an object array fills columns by position, not by name. The table's
            // column order must therefore match the property order, as CreateTable sets it up.
            SRC.Tables[GetClassName(data)].Rows.Add(GetValueList(data));
        }
        /// <summary>
        /// Selects rows from data source depending on the details
        /// contained within the target object.
        /// </summary>
        public static DataRow[] FindRow(DataSet SRC, object target,
            string Sort,string Query)
        {
           // Query is a DataColumn expression filter and Sort is a column list such as "Name
           // DESC". The target object only selects the table; its property values do not filter
           // the rows.
           return SRC.Tables[GetClassName(target)].
                Select(Query,Sort);
        }
        /// <summary>
        /// Modifies a DataRow depending on contents of a data object.
        /// </summary>
        public static void EditRow(DataRow src, object data)
        {
            string[] properties = Common.GetPropertyList(data);
            object[] values = Common.GetValueList(data);
           
            for (int i = 0; i < properties.Length; i++)
            {
                // This assigns by column name, so column order does not matter here, unlike in
                // AddRow. Every property must still have a column of the same name.
                src[properties[i]] = values[i];
            }
        }
        /// <summary>
        /// Converts a DataRow to a object of Target's type.
        /// </summary>
        public static object RowToObject(
            System.Data.DataRow Row, object Target)
        {
            Type objectType = Target.GetType();
            // The type of Target needs a public parameterless constructor. Target itself is only
            // used for its type and is not filled in.
            object returnObject = Activator.CreateInstance(objectType);
            PropertyInfo[] properties = objectType.GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                // Each property is read from the column of the same name. A column that is missing
                // throws, a null column value sets the property to null (or its type's default),
                // and a row value that cannot be assigned to the property type makes SetValue throw.
                object temp = Row[properties[i].Name];
                properties[i].SetValue(returnObject,temp==DBNull.Value?null:temp,new object[0]);
            }

            return returnObject;
        }     
    }
}
