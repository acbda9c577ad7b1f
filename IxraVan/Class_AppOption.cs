/*
 * Plain option holder with no logic; No_Bool is static, so all instances share one value.
 */
namespace DalbeNo
{
    public class Class_AppOption
    {
        public bool Yes_Bool
        {get; set;}
        public static bool No_Bool
        {get; set;}
        public string str_name
        {get; set;}
        public string Reference
        {get; set;}
        public string AppProductName
        {get; set;}
    }
}
