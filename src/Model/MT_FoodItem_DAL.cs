/*
 * Fetches lookup data for food categories and menu sections by running parameterless stored
 * procedures through DBManager. Each method opens its own DBManager from
 * DBConstants.ConnectionString and, when a result set comes back, renames only the first table so
 * callers can look it up by name.
 */
using DataAccessHandler;
using System.Data;
using System.Web;

namespace RalvoRa.DAO
{
    public class MT_FoodItem_DAL
    {
        internal DataSet GetMealCategoryInfo()
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_food_category_info, CommandType.StoredProcedure);
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "FoodCategoryInfo";
            }
            return dataset;
        }

        internal DataSet GetMenuSectionInfo()
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_menu_section_info, CommandType.StoredProcedure);
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "MenuSectionInfo";
            }
            return dataset;
        }
    }
}
