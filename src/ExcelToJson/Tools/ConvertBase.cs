/*
 * Shared engine that turns sheets into JSON. Every sheet has the same layout: row 0 holds
 * descriptions, row 1 field names, row 2 field types, and data starts at row 3. GetTables reads a
 * workbook through ExcelDataReader into DataTables. ReadSheet builds one JSON object per data row,
 * converts each cell with FiledsTypeConvert, and gathers columns such as "cost[0]" and "cost[1]"
 * into one list field. ConvertStory does the same for story sheets through StoryConvert.Analysis.
 * IsContinue decides which cells and rows are dropped and reads Program.inputParam, which must be
 * set. Each converted table is recorded in dataDic under its name.
 */
using ExcelDataReader;
using LitJson;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelToJson.Tools
{
    public abstract class ConvertBase
    {
        /// <summary>
        /// A type, field name or id value equal to this text marks a column or row that is left
        /// out.
        /// </summary>
        private const string IgnoreName = "ignore";

        /// <summary>
        /// key  名字  Vlaue Datatable
        /// </summary>
        public Dictionary<string, DataTable> dataDic { get;protected set; }

        public ConvertBase ()        
        {
            dataDic = new Dictionary<string, DataTable>();
        }


        /// <summary>
        /// Reads the description row; a table with no rows makes the indexer throw.
        /// </summary>
        public string[] GetFiledsDess(DataTable dataTable)
        {
            int _cols = dataTable.Columns.Count;
            var _rows = dataTable.Rows;
            string[] dess = new string[_cols];

            int _descRow = 0;

            for (int i = 0; i < _cols; i++)
            {
                dess[i] = _rows[_descRow][i].ToString();
            }

            return dess;
        }


        /// <summary>
        /// Each column gets its name with any "[..." suffix cut off, so "cost[0]" and "cost[1]"
        /// both become "cost". ReadSheet later merges these columns by type and name.
        /// </summary>
        public string[] GetFiledsNames(DataTable dataTable)
        {

            int _cols = dataTable.Columns.Count;
            var _rows = dataTable.Rows;
            string[] names = new string[_cols];

            int _typeRow = 2;
            int _nameRow = 1;


            List<string> filedNameList = new List<string>();

            for (int i = 0; i < _cols; i++)
            {
                string _fieldType = _rows[_typeRow][i].ToString();

                string _fieldName = _rows[_nameRow][i].ToString();

                bool _isArr = _rows[_nameRow][i].ToString().Contains("[");

                ExportUtils.ParseTypeVar(ref _fieldType, ref _fieldName);

                bool isZero = string.IsNullOrEmpty(filedNameList.Find(c=>c.Equals(_fieldName)));

                if (_isArr && isZero)
                {
                    names[i] = _fieldName;
                    filedNameList.Add(_fieldName);
                }
                else if(!_isArr)
                {
                    names[i] = _fieldName;

                }
                else
                {
                    names[i] = _fieldName;
                }
            }

            return names;
        }

        /// <summary>
        /// Same walk as GetFiledsNames, but it returns the types; an array column's type is
        /// wrapped, e.g. "int" for "cost[0]" becomes "List&lt;int&gt; " with a trailing space.
        /// </summary>
        public string[] GetFiledsTypes(DataTable dataTable)
        {
            int _cols = dataTable.Columns.Count;
            var _rows = dataTable.Rows;
            string[] types = new string[_cols];

            int _typeRow = 2;
            int _nameRow = 1;

            List<string> filedNameList = new List<string>();

            for (int i = 0; i < _cols; i++)
            {
                string _fieldType = _rows[_typeRow][i].ToString();

                string _fieldName = _rows[_nameRow][i].ToString();

                bool _isArr = _rows[_nameRow][i].ToString().Contains("[");

                ExportUtils.ParseTypeVar(ref _fieldType, ref _fieldName);

                bool isZero = string.IsNullOrEmpty(filedNameList.Find(c => c.Equals(_fieldName)));


                if (_isArr && isZero)
                {
                    types[i] = _fieldType;
                    filedNameList.Add(_fieldName);
                }
                else if (!_isArr)
                {
                    types[i] = _fieldType;

                }
                else
                {
                    types[i] = _fieldType;
                }
            }

            return types;
        }
        /// <summary>
        /// Returns null when the file is missing. AsDataSet without a configuration does not treat
        /// the first row as a header, so sheet row 1 is table row 0.
        /// </summary>
        protected DataTableCollection GetTables(string xlsxPath)
        {
            if (!IOTool.ExistsFilePath(xlsxPath)) return null;

            using (var stream = System.IO.File.Open(xlsxPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                DateTime time1 = System.DateTime.Now;

                // ExcelDataReader needs the code-page encodings registered on .NET Core before it
                // reads older Excel formats.
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                using var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream);
                var table = reader.AsDataSet().Tables;

                DateTime time2 = System.DateTime.Now;

                var _time = time2 - time1;

                MyConsloe.LogTableName(xlsxPath, _time.TotalSeconds.ToString());               
                // AsDataSet has already copied every sheet into memory, so the tables remain
                // usable after the reader and the stream close.
                return table;
            }
        }

        protected JsonData ReadSheet(DataTable dataTable)
        {

            AddDic(dataTable);
            int rownum = dataTable.Rows.Count;
             
            string[] fieldNames = GetFiledsNames(dataTable);
            string[] fieldTypes = GetFiledsTypes(dataTable);
            var _rows =dataTable.Rows;

            JsonData list = new JsonData();

            Dictionary<string,List<object>> listDic= new Dictionary<string, List<object>>();


            // Rows 0 to 2 are headers, so data starts at index 3.
            for (int i = 3; i < rownum; i++)
            {
                //按行读 每一行数据是一个字典 最后拼接到一起
                JsonData data = new JsonData();
                //读每一列
                for (int j = 0; j < fieldNames.Length; j++)
                {
                    string _fieldname = fieldNames[j];
                    // An empty cell is DBNull.Value, whose ToString is empty.
                    object val = _rows[i][j];
                    string _fieldType = fieldTypes[j];

                    //字段为以下条件的 return
                    if (IsContinue(_fieldname,val,_fieldType)) continue;


                    try
                    {
                        //判断类型
                        _fieldname = _fieldname.Replace("<C>", string.Empty);
                        // The markers are removed after IsContinue has already dropped the
                        // excluded side; e.g. "hp<S>" in a server export is written as "hp".
                        _fieldname = _fieldname.Replace("<S>", string.Empty);
                        // Array columns are grouped under a key of type plus name, e.g. "List<int>
                        // cost", in column order. Empty cells are added too, as DBNull.Value,
                        // because IsContinue drops a cell only when its name, value and type are
                        // all blank.
                        if (_fieldType.StartsWith("List<")) {
                            string _key = _fieldType + _fieldname;

                            if (listDic.ContainsKey(_key))
                            {
                                listDic[_key].Add(val);                                
                            }
                            else
                            {
                                listDic.Add(_key, new List<object>() { val });
                            }
                            continue;

                        }

                        data[_fieldname] =FiledsTypeConvert.instance.ConverType(_fieldname,_fieldType,val, dataTable.TableName);
                    }
                    catch (Exception )
                    {
                        MyConsloe.Error("表名:" + dataTable.TableName + " 字段:" + _fieldname + "类型:" + _fieldType + "值:" + val?.ToString());
                        throw;
                    }
                }
                // The lists are added after the row's scalar fields.
                foreach (var item in listDic)
                {
                   

                    // The key is the type, "List<int> ", followed by the name.
                    int _nameIndex = item.Key.IndexOf("> ") + 2;
                    // e.g. "List<int> cost": "> " is at index 8, so _nameIndex is 10, the name is
                    // "cost" and the type is "List<int> ".
                    string _arrFieldName = item.Key.Substring(_nameIndex);

                    var _arrFieldType = item.Key.Substring(0, _nameIndex);

                    data[_arrFieldName] = FiledsTypeConvert.instance.ConverType(_arrFieldType, item.Value);
                }
                // Cleared for every row so that list values do not carry over into the next row.
                listDic.Clear();  

                string _txtFields = fieldNames[0];

                // Column 0 is treated as the row's id.
                var _txtVal = _rows[i][0];

                // A row with an empty first column, or an id that IsContinue left out, is dropped
                // only after it has been built, and the error is logged.
                if (_txtVal.GetType().ToString() == "System.DBNull" ||  string.IsNullOrWhiteSpace(_txtVal.ToString()) || IsContinue(_txtFields, _txtVal, fieldTypes[0]))
                {
                    MyConsloe.Error( "检测到空的id,不导入本条数据 "+ _txtVal.ToString() + " Key " + _txtFields+"  TableName : "+ dataTable.TableName+" 行 " + (i+1));
                    continue;
                }

                // Only rows that pass the id check reach the result.
                list.Add(data);
            }

            return list;
        }


        /// <summary>
        /// Returns true for a cell or row to drop. In a Client export names containing "&lt;S&gt;"
        /// are dropped, in a Server export names containing "&lt;C&gt;", and with None both are
        /// kept.
        /// </summary>
        private bool IsContinue (string _key,object _value,string _type)
        {
            // True only when the name, value and type are all blank, for example a fully empty
            // column.
            if (string.IsNullOrWhiteSpace(_key) && string.IsNullOrWhiteSpace(_value.ToString()) && string.IsNullOrWhiteSpace(_type))
            {
                return true;
            }

            // Applies only when the field name is exactly "id"; e.g. an id value of "#5" or
            // "ignore" drops the row.
            if (_key == "id" && (_value.ToString() == IgnoreName || _value.ToString().StartsWith("#")))
            {
                return true;
            }

            // A "#" prefix on the type or the name comments out the whole column.
            if (_type == IgnoreName || _key == IgnoreName ||_type.StartsWith("#") || _key.StartsWith("#"))
            {
                return true;
            }

            if (Program.inputParam.exportType == ExportType.Client && _key.Contains("<S>"))
            {
                return true;
            }

            if (Program.inputParam.exportType == ExportType.Server && _key.Contains("<C>"))
            {
                return true;
            }


            return false;
        }


        /// <summary>
        /// Unlike ReadSheet, every cell is read as text, empty cells are skipped, array columns are
        /// not grouped, and every data row is added, even one whose cells were all skipped.
        /// </summary>
        protected JsonData ConvertStory(DataTable dataTable)
        {

            AddDic(dataTable);
            int rownum = dataTable.Rows.Count;

            string[] fieldNames = GetFiledsNames(dataTable);
            string[] fieldTypes = GetFiledsTypes(dataTable);
            var _rows = dataTable.Rows;

            JsonData list = new JsonData();

            for (int i = 3; i < rownum; i++)
            {
                JsonData data = new JsonData();
                //读每一列
                for (int j = 0; j < fieldNames.Length; j++)
                {
                    string _fieldname = fieldNames[j];
                    // DBNull turns into an empty string here, which the Trim test then skips.
                    string val = _rows[i][j].ToString();
                    string _fieldType = fieldTypes[j];

                    //字段为以下条件的 return
                    if (IsContinue(_fieldname, val, _fieldType) || val.Trim()==string.Empty) continue;

                    data = StoryConvert.Instance.Analysis(data, _fieldname, val, _fieldType,dataTable.TableName);
                }
                list.Add(data);
            }

            return list;
        }

        /// <summary>
        /// Stores the table by name, replacing any earlier table with that name.
        /// </summary>
        private void AddDic(DataTable data) {

            dataDic[data.TableName] = data;
        }



    }
}
