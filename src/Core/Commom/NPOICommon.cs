/*
 * Turns lists of objects into XLSX workbooks by reflection, and reads uploaded XLS or XLSX files
 * back into a DataTable or typed entities. Export runs through one of two ToWorkbook overloads.
 * Both take header text and column order from a property-name-to-header dictionary through
 * GetIndex and write every value as a string, and the config-based one can also merge runs of
 * equal cells. The ToByte and ToMemoryStream wrappers then serialize the workbook. Import runs
 * GetWorkbook, then IFormFileToData, then IFormFileToEntitys, which maps header names to
 * properties. NPOICommon has no fields, so its shared Instance carries no state between calls.
 */
using Microsoft.AspNetCore.Http;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EvneZa.Core.Commom
{
    /// <summary>
    /// Settings for the config-based ToWorkbook. Data rows share one type, Keys maps property names
    /// to header text and its enumeration position gives the column, Hidden places properties
    /// missing from Keys after those columns, Merges names the columns to merge, and an empty
    /// SheetName becomes Sheet plus a number.
    /// </summary>
    public class NPOIConfig
    {
        public List<object> Data { get; set; }

        public Dictionary<string, string> Keys { get; set; }

        /// <summary>
        /// Defaults to true, so a config with only Data set exports every public property with its
        /// name as the header.
        /// </summary>
        public bool Hidden { get; set; } = true;

        /// <summary>
        /// Entries must be keys of Keys, because their column is found by position in Keys.
        /// </summary>
        public List<string> Merges { get; set; } = new List<string>();

        public string SheetName { get; set; }
    }
    public class NPOICommon
    {
        public static NPOICommon Instance = new NPOICommon();
        /// <summary>
        /// 创建多个Sheet
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public byte[] ToByte(params List<object>[] obj)
        {
            // Starts as null so the first ToWorkbook call creates the workbook and later calls add
            // sheets to it; at least one list must be passed so that Write has a workbook.
            IWorkbook wbook = null;
            foreach (List<object> item in obj)
            {
                // Only Data is set, so each sheet uses property names as headers, and the sheets
                // are named Sheet1, Sheet2 and so on in order.
                NPOIConfig config = new NPOIConfig
                {
                    Data = item,
                };
                wbook = ToWorkbook(config, wbook);
            }
            using MemoryStream stream = new MemoryStream();
            // Write closes the stream here, but MemoryStream.ToArray still returns the contents
            // after the stream is closed.
            wbook.Write(stream, false);
            return stream.ToArray();
        }

        public byte[] ToByte(NPOIConfig config)
        {
            IWorkbook wbook = ToWorkbook(config);
            using MemoryStream stream = new MemoryStream();
            wbook.Write(stream, false);
            return stream.ToArray();
        }

        public byte[] ToByte(List<object> obj, Dictionary<string, string> dic, List<string> merges)
        {
            // Hidden is false, so only properties that dic maps to non-empty header text are
            // exported.
            return this.ToByte(new NPOIConfig
            {
                Data = obj,
                Keys = dic,
                Hidden = false,
                Merges = merges
            });
        }

        public byte[] ToByte(List<object> obj, Dictionary<string, string> dic)
        {
            // Uses the list-based overload with ihidden false, so only properties named in dic get
            // headers.
            IWorkbook wbook = ToWorkbook(obj, dic);
            using MemoryStream stream = new MemoryStream();
            wbook.Write(stream, false);
            return stream.ToArray();
        }

        /// <summary>
        /// 创建流
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public MemoryStream ToMemoryStream(List<object> obj, Dictionary<string, string> dic, bool ihidden = false)
        {
            IWorkbook wbook = ToWorkbook(obj, dic, ihidden);
            MemoryStream stream = new MemoryStream();
            // leaveOpen true keeps the stream usable, and Position is reset so that the caller,
            // who owns and disposes the stream, reads from the start.
            wbook.Write(stream, true);
            stream.Position = 0;
            return stream;
        }

        public IWorkbook ToWorkbook(NPOIConfig config, IWorkbook wbook = null)
        {
            IWorkbook wb = wbook;
            if (wb == null)
            {
                wb = new XSSFWorkbook();
            }
            var keycontent = config.Keys;
            var data = config.Data;
            var hidden = config.Hidden;
            var merges = config.Merges;
            // A workbook passed in must be an XSSFWorkbook for this cast; the new sheet's number
            // is the existing sheet count plus one.
            var index = ((XSSFWorkbook)wb).Count + 1;
            var sheetName = "Sheet";

            if (string.IsNullOrEmpty(config.SheetName))
            {
                sheetName += index.ToString();
            }
            else
            {
                sheetName = config.SheetName;
            }

            Dictionary<string, int> keys = new Dictionary<string, int>();
            //配置表格模式
            ISheet sheet = wb.CreateSheet(sheetName);
            IRow headerRow = sheet.CreateRow(0);
            // Headers come from the first item's type, so Data must not be empty, and every item
            // must be of that type for GetValue to work.
            var firstItem = data[0];
            if (keycontent == null)
            {
                keycontent = new Dictionary<string, string>();
            }
            //有数据,设置表头
            PropertyInfo[] properties = firstItem.GetType().GetProperties();
            // Properties missing from Keys get columns after the Keys columns, numbered upward
            // from Keys.Count.
            int nextColumn = keycontent.Count;
            for (int i = 0; i < properties.Length; i++)
            {
                string name;
                keycontent.TryGetValue(properties[i].Name, out name);
                // Example: with Keys {Name: User, Age: Years} and properties Id, Name, Age and
                // Email, Name goes to column 0 and Age to column 1. With hidden on, Id takes
                // column 2 and Email column 3; with it off, both are left out.
                int index1 = GetIndex(keycontent, properties[i].Name);
                if (!string.IsNullOrEmpty(name))
                {
                    headerRow.CreateCell(index1).SetCellValue(name);
                    // keys records the column of each exported property, so the data loop writes
                    // only those columns.
                    keys.Add(properties[i].Name, index1);
                }
                else if (hidden)
                {
                    //Keys中没有的属性排在其后
                    if (index1 < 0)
                    {
                        index1 = nextColumn++;
                    }
                    // A property listed in Keys with empty header text keeps its Keys position but
                    // shows its own name as the header.
                    headerRow.CreateCell(index1).SetCellValue(properties[i].Name);
                    keys.Add(properties[i].Name, index1);
                }
            }

            //填充数据
            int rowIndex = 1;
            foreach (object item in data)
            {
                IRow dataRow = sheet.CreateRow(rowIndex++);
                foreach (KeyValuePair<string, int> itemdic in keys)
                {
                    PropertyInfo property = properties.FirstOrDefault(t => t.Name == itemdic.Key);
                    if (property != null)
                    {
                        var itemValue = property.GetValue(item);
                        // Every value is written as text through ToString, and null becomes an
                        // empty string, so numbers and dates are not stored as numeric cells.
                        dataRow.CreateCell(itemdic.Value).SetCellValue(itemValue != null ? itemValue.ToString() : "");
                    }
                }
            }

            // Each merge column is scanned top to bottom: beginval holds the value that starts the
            // current run, and a merged region is added whenever a run of two or more equal cells
            // ends.
            foreach (var merge in merges)
            {
                var index1 = GetIndex(keycontent, merge);
                var beginval = string.Empty;
                var repeatCount = 0;
                for (int i = 0; i < data.Count; i++)
                {
                    // A blank start value is replaced by the current row without a comparison, so
                    // blank cells never begin a merged run.
                    if (string.IsNullOrWhiteSpace(beginval))
                    {
                        beginval = sheet.GetRow(i + 1).GetCell(index1).StringCellValue;
                        continue;
                    }
                    var val = sheet.GetRow(i + 1).GetCell(index1).StringCellValue;
                    if (beginval == val)
                    {
                        // repeatCount counts the rows equal to the run's first row, not counting
                        // that first row.
                        repeatCount++;
                    }
                    else
                    {
                        if (repeatCount > 0)
                        {
                            // Data index i is in sheet row i + 1, so the finished run covers sheet
                            // rows i - repeatCount to i; for values A, A, A, B, rows 1 to 3 are
                            // merged when B is reached at i = 3.
                            sheet.AddMergedRegion(new CellRangeAddress(i - repeatCount, i, index1, index1));
                        }
                        repeatCount = 0;
                        beginval = val;
                    }
                }
                if (repeatCount > 0)
                {
                    // A run still open after the last row ends at sheet row data.Count.
                    sheet.AddMergedRegion(new CellRangeAddress(data.Count - repeatCount, data.Count, index1, index1));
                }
            }
            return wb;
        }

        /// <summary>
        /// Returns the key's position in the dictionary's enumeration order, the order used for
        /// column numbers, or -1 when the key is absent; it scans the entries one by one.
        /// </summary>
        private int GetIndex(Dictionary<string, string> dic, string key)
        {
            var index = 0;
            foreach (var item in dic)
            {
                if (item.Key == key)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// 创建工作表
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dic"></param>
        /// <param name="ihidden"></param>
        /// <returns></returns>
        public IWorkbook ToWorkbook(List<object> obj, Dictionary<string, string> dic = null, bool ihidden = false)
        {
            var wb = new XSSFWorkbook();
            ISheet sheet = wb.CreateSheet("Sheet1");

            IRow headerRow = sheet.CreateRow(0);

            PropertyInfo[] properties = obj[0].GetType().GetProperties();
            if (dic == null)
            {
                dic = new Dictionary<string, string>();
            }
            // columns fixes the order of the data columns: dic keys first in enumeration order,
            // then unlisted properties appended in the order they are met.
            List<string> columns = dic.Keys.ToList();
            for (int j = 0; j < properties.Length; j++)
            {
                string name;
                dic.TryGetValue(properties[j].Name, out name);
                // With ihidden false, properties without header text in dic get no header,
                // although their dic column still receives data below.
                if (!string.IsNullOrEmpty(name) || ihidden)
                {
                    int index1 = GetIndex(dic, properties[j].Name);
                    //dic中没有的属性排在其后
                    if (index1 < 0)
                    {
                        // An unlisted property takes the next free column and uses its own name as
                        // the header.
                        index1 = columns.Count;
                        name = properties[j].Name;
                        columns.Add(name);
                    }
                    headerRow.CreateCell(index1).SetCellValue(name);
                }
            }
            //填充数据
            int rowIndex = 1;
            foreach (object item in obj)
            {
                IRow dataRow = sheet.CreateRow(rowIndex++);
                var index = 0;
                foreach (string column in columns)
                {
                    // A column with no matching property, such as a dic key that is not on the
                    // type, gets an empty string.
                    object value = properties.FirstOrDefault(t => t.Name == column)?.GetValue(item);
                    dataRow.CreateCell(index).SetCellValue(value != null ? value.ToString() : "");
                    index++;
                }
            }
            return wb;
        }

        /// <summary>
        /// 读取Excel为DataTable
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public DataTable IFormFileToData(IFormFile file)
        {
            // Only the first sheet is read, and row 0 must hold the header texts.
            ISheet sheet = GetWorkbook(file).GetSheetAt(0);
            DataTable dataTable = new DataTable();
            IRow headerRow = sheet.GetRow(0);
            int cellCount = headerRow.LastCellNum;
            for (int i = headerRow.FirstCellNum; i < cellCount; i++)
            {
                // Header cells are read with StringCellValue, so they must be text, and repeated
                // header texts make Columns.Add throw.
                DataColumn column = new DataColumn(headerRow.GetCell(i).StringCellValue);
                dataTable.Columns.Add(column);
            }
            int rowCount = sheet.LastRowNum;
            for (int i = sheet.FirstRowNum + 1; i <= rowCount; i++)
            {
                IRow row = sheet.GetRow(i);
                // Rows missing from the sheet are skipped rather than added as empty DataRows.
                if (row != null)
                {
                    DataRow dataRow = dataTable.NewRow();
                    // Cells past the header width are ignored, absent cells stay DBNull, and
                    // present cells become their ToString text.
                    for (int j = row.FirstCellNum; j < cellCount; j++)
                    {
                        if (row.GetCell(j) != null)
                        {
                            dataRow[j] = row.GetCell(j).ToString();
                        }
                    }
                    dataTable.Rows.Add(dataRow);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// 读取Excel为实体集合
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public List<T> IFormFileToEntitys<T>(IFormFile file, Dictionary<string, string> keyValues)
        {
            DataTable dataTable = IFormFileToData(file);
            List<T> entitys = new List<T>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // T needs a public parameterless constructor for Activator.CreateInstance.
                T entity = Activator.CreateInstance<T>();
                // keyValues maps property names to header texts; properties not found on T are
                // skipped.
                foreach (var keyvalue in keyValues)
                {
                    var key = keyvalue.Key;
                    var value = keyvalue.Value;
                    PropertyInfo prop = typeof(T).GetProperty(key);
                    // dataRow[value] throws ArgumentException when no column has that header text;
                    // DBNull means the cell was absent, so the property keeps its default.
                    if (prop != null && dataRow[value] != DBNull.Value)
                    {
                        //可空类型转换为其基础类型,非字符串属性的空单元格保持默认值
                        Type type = Nullable.GetUnderlyingType(prop.PropertyType);
                        // Empty text is assigned only to string properties; for an int? property,
                        // an empty cell leaves null, and a cell holding 12 converts to the int 12
                        // through the underlying type.
                        if (prop.PropertyType == typeof(string) || dataRow[value].ToString() != string.Empty)
                        {
                            // Text that cannot be converted to the target type makes
                            // Convert.ChangeType throw, which stops the whole import.
                            object convertedValue = Convert.ChangeType(dataRow[value], type ?? prop.PropertyType);
                            prop.SetValue(entity, convertedValue);
                        }
                    }
                }
                entitys.Add(entity);
            }
            return entitys;
        }

        public IWorkbook GetWorkbook(IFormFile file)
        {
            ArgumentNullException.ThrowIfNull(file, nameof(file));
            using Stream stream = file.OpenReadStream();
            IWorkbook result;
            // The extension is lowercased so that .XLS and .xls both match; .xls opens as the
            // binary HSSF format, .xlsx as XSSF, and any other extension throws.
            string extension = Path.GetExtension(file.FileName).ToLower();
            if (extension == ".xls")
            {
                result = new HSSFWorkbook(stream);
            }
            else
            {
                if (extension != ".xlsx")
                {
                    throw new Exception("未知类型");
                }
                result = new XSSFWorkbook(stream);
            }
            return result;
        }

        /// <summary>
        /// 导出模板生成首行
        /// </summary>
        /// <param name="headerDic"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public Dictionary<string, string> HashDictionary(Dictionary<string, string> headerDic, Dictionary<string, string> data)
        {
            var selectedHeaders = new Dictionary<string, string>();
            foreach (var item in data)
            {
                // A value counts as selected when it equals "true" ignoring case, since
                // true.ToString() is "True".
                if (item.Value.ToLower() == true.ToString().ToLower())
                {
                    // The first character is uppercased with the current culture so that a
                    // camel-case key such as userName matches the header key UserName.
                    var keyValue = char.ToUpper(item.Key[0], CultureInfo.CurrentCulture) + item.Key.Substring(1);
                    var matchedKey = headerDic.Keys.FirstOrDefault(t => t == keyValue);
                    if (matchedKey != null)
                    {
                        // Two selected keys that differ only in the case of their first letter map
                        // to the same header key, and the second Add throws ArgumentException.
                        selectedHeaders.Add(keyValue, headerDic[keyValue]);
                    }
                }
            }
            return selectedHeaders;
        }
    }
}
