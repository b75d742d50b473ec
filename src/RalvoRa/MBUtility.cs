/*
 * Fetches build information for one platform by running the stored procedure named by
 * SpConstants.sp_get_build_info with a single @p_platform parameter, returning every result set.
 */
using DataAccessHandler;
using System.Collections.Generic;
using System.Data;

namespace RalvoRa
{
    public class MBUtility
    {
        public DataSet getBuildInfo(string platform)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_platform", platform, DbType.String));
            return dbManager.GetDataSet(SpConstants.sp_get_build_info, CommandType.StoredProcedure, parameters.ToArray());
        }
    }
}
