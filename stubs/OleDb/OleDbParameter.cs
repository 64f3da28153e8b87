// Stand-in for System.Data.OleDb.OleDbParameter. Mono's System.Data throws
// NotImplementedException ("OleDb is not implemented") from every OleDb constructor, and the
// service only uses this class to carry a name and a value to DataFunction, which hands the
// values on by position to MySqlConnector. It is compiled into the exe, so it is taken before
// System.Data's type (warning CS0436 is silenced in the project file).
namespace System.Data.OleDb
{
    public class OleDbParameter
    {
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }
}
