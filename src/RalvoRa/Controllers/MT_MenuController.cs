/*
 * Exposes HTTP endpoints that read menu, article, banner, delivery store, activity center, booking
 * and cart data, plus one endpoint that sends a fixed SMS. Each action reads keys from a string
 * dictionary body and, where needed, the caller's claims, then calls one data-access method on a
 * DAL object it creates for that request. Most actions return the DAL's DataSet unchanged; the
 * menu, article and cart actions first copy selected columns from it into a MenuListInfo,
 * ExpandoObject or JObject. Authenticated callers are identified by their "customerid" claim, and
 * anonymous callers send customer id 0 together with a "thumb_print" value. Exceptions raised
 * inside each action's try become a 500 response carrying an ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using RalvoRa.DAO;
using RalvoRa.OAuth;
using Newtonsoft.Json.Linq;
using System.Data;

namespace RalvoRa.Controllers
{
    /// <summary>
    /// Has no fields, so nothing is shared between actions or requests; each action builds its own
    /// DAL instance.
    /// </summary>
    public class MT_MenuController : ApiController
    {

        /// <summary>
        /// Ignores the posted dictionary and sends an order-confirmation style SMS to a hard-coded
        /// number, choosing the delivery phrase from the server's local hour.
        /// </summary>
        [HttpPost]
        [Route("api/test_sms")]
        public IHttpActionResult test_sms([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                MT_Customerinfo_DAL _customer = new MT_Customerinfo_DAL();
                dynamic dyn = new ExpandoObject();
                dyn.flow_id = SysConstants.sms_order_confirmation_flow_id_2;
                dyn.mobiles = "910000000000";
                // Hour is an integer, so the bounds mean: hours 2 to 13 give "within 3 hours",
                // hours 0 and 1 give today's date, and hours 14 to 23 give tomorrow's date. For
                // example, hour 10 gives "within 3 hours", hour 1 gives "by" plus today, and hour
                // 15 gives "by" plus the next day.
                double curr_hour = DateTime.Now.Hour;
                if (curr_hour > 1.5 && curr_hour < 13.5)
                    dyn.deli_time = "within 3 hours";
                else if (curr_hour < 1.5)
                    dyn.deli_time = "by " + DateTime.Now.ToShortDateString();
                else
                    dyn.deli_time = "by " + DateTime.Now.AddDays(1).ToShortDateString();
                // The dynamic object carries flow_id, mobiles and deli_time to the generic sender;
                // the empty OK body is returned only if this call does not throw.
                _customer.Send_SMS_Generic(dyn);
                return Ok("");
            }
            catch (Exception ex)
            {
                // Every action uses this error shape: a fixed error code plus the exception
                // message, sent with status 500, so bad input and data failures look the same to
                // the client.
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Although it is a GET with a body parameter, the dictionary is never read; the banner
        /// DataSet is returned as produced by the DAL.
        /// </summary>
        [HttpGet]
        [Route("api/get_banner_image_info")]
        public IHttpActionResult GetBannerImageInfo([FromBody]Dictionary<string, string> dictCustomer)
        {
            DataSet _ds_banner_image_list = null;
            try
            {
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                _ds_banner_image_list = _menu_dal.GetBannerImageLIst();
                // Both branches return the same value, so a null DataSet gives an OK response with
                // null content rather than an error.
                if (_ds_banner_image_list != null)
                {
                    var table_count = _ds_banner_image_list.Tables.Count;
                    return Ok(_ds_banner_image_list);
                }
                else
                    return Ok(_ds_banner_image_list);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        [HttpGet]
        [Route("api/get_articles_list")]
        public IHttpActionResult GetArticlesList([FromBody]Dictionary<string, string> dictCustomer)
        {
            // Same pattern as the banner list: the body is ignored and the article DataSet goes
            // back unchanged, or null content if the DAL returned null.
            DataSet _ds_articles_list = null;
            try
            {
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                _ds_articles_list = _menu_dal.GetArticleList();
                if (_ds_articles_list != null)
                {
                    var table_count = _ds_articles_list.Tables.Count;
                    return Ok(_ds_articles_list);
                }
                else
                    return Ok(_ds_articles_list);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns one article's heading, text and media URL. There are three outcomes: null
        /// content when the DataSet is null or has no tables, an empty object when the first table
        /// has no rows, and a filled object otherwise.
        /// </summary>
        [HttpPost]
        [Route("api/get_article_detail")]
        public IHttpActionResult getArticleDetail([FromBody]Dictionary<string, string> dictCustomer)
        {
            // articleId is parsed inside the try, so a missing key, a non-numeric value or a null
            // body all end as the 500 ErrorMessage.
            try
            {
                //Request Parm-
                int articleId = int.Parse(dictCustomer["articleId"]);
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                DataSet _ds_articles_info = _menu_dal.GetArticleDetailInfo(articleId);
                dynamic article_detail = null;
                if (_ds_articles_info != null && _ds_articles_info.Tables.Count > 0)
                {
                    // The object is created before the row check, which is why an empty first
                    // table yields an empty object rather than null.
                    article_detail = new ExpandoObject();
                    if (_ds_articles_info.Tables[0].Rows.Count > 0)
                    {                        
                        // Only the first row is read; a database null comes through as
                        // DBNull.Value, and a missing column makes the indexer throw into the
                        // catch.
                        article_detail.article_heading = _ds_articles_info.Tables[0].Rows[0]["article_heading"];
                        article_detail.article_text = _ds_articles_info.Tables[0].Rows[0]["article_text"];
                        article_detail.media_url = _ds_articles_info.Tables[0].Rows[0]["media_url"];
                        return Ok(article_detail);
                    }
                }
                return Ok(article_detail);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Lists delivery stores for the caller, filtered in the DAL by role id, user name and
        /// city.
        /// </summary>
        [HttpPost]
        [Route("api/get_delivery_store_list")]
        public IHttpActionResult GetDs_list([FromBody]Dictionary<string, string> dictCustomer)
        {
            // These claim reads sit before the try, so any exception here is not turned into this
            // method's ErrorMessage response.
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;
            string username = Mt_AuthoriszationServiceProvider.getUserName(identity);
            string role_id = Mt_AuthoriszationServiceProvider.getRoleId(identity);
            int roleId;
            // A role claim that does not parse as an integer, including a missing one, is sent as
            // role 0.
            if (int.TryParse(role_id, out roleId) == false)
                roleId = 0;

            try
            {
                // The city filter starts empty and nothing sets it, so the DAL always receives
                // string.Empty for the city here.
                var city_name = string.Empty;
                if (string.IsNullOrEmpty(city_name))
                    city_name = string.Empty;

                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                // The resulting DataSet is returned unchanged, with null content when the DAL
                // returns null.
                DataSet _ds_ds_list = _menu_dal.GetDsList(roleId, username, city_name);
                if (_ds_ds_list != null)
                {
                    var table_count = _ds_ds_list.Tables.Count;
                    return Ok(_ds_ds_list);
                }
                else
                    return Ok(_ds_ds_list);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Lists activity centers for the caller's role and user name, optionally narrowed by city
        /// and kitchen id.
        /// </summary>
        [HttpPost]
        [Route("api/get_activity_center_list")]
        public IHttpActionResult GetActivityCenter_list([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;
            string username = Mt_AuthoriszationServiceProvider.getUserName(identity);
            string role_id = Mt_AuthoriszationServiceProvider.getRoleId(identity);
            int kitchenId = 0;
            // kitchen_id is optional and defaults to 0. Because this parse is outside the try, a
            // non-numeric value or a null body throws past this method's catch.
            if (dictCustomer.ContainsKey("kitchen_id"))
                kitchenId = int.Parse(dictCustomer["kitchen_id"]);

            int roleId;
            if (int.TryParse(role_id, out roleId) == false)
                roleId = 0;

            try
            {
                // city_name is a required key, and a missing key lands in the catch. A present but
                // null or empty value is normalised to string.Empty before being passed on.
                var city_name = dictCustomer["city_name"];                
                if (string.IsNullOrEmpty(city_name))
                    city_name = string.Empty;

                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                // Argument order matters: role, user name, city, then kitchen id.
                DataSet _ds_ac_list = _menu_dal.GetActivityCenterList(roleId, username, city_name, kitchenId);
                if (_ds_ac_list != null)
                {
                    var table_count = _ds_ac_list.Tables.Count;
                    return Ok(_ds_ac_list);
                }
                else
                    return Ok(_ds_ac_list);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns the booked dates for either a signed-in customer or an anonymous device.
        /// </summary>
        [HttpPost]
        [Route("api/get_order_booked_dates_list")]
        public IHttpActionResult GetOrder_Booked_Dates_List([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;

            try
            {
                int customer_id = 0;
                // Unauthenticated callers keep customer id 0. An authenticated identity without a
                // "customerid" claim, or one whose value is not numeric, throws into the catch.
                if (identity.IsAuthenticated)
                    customer_id = int.Parse(identity.FindFirst("customerid").Value);
                // thumb_print is required even for authenticated callers; a missing key gives a
                // 500.
                string thumb_print = dictCustomer["thumb_print"];

                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                DataSet ds = _menu_dal.GetOrderBookedDates(customer_id, thumb_print);
                if (ds != null)
                {
                    var table_count = ds.Tables.Count;
                    return Ok(ds);
                }
                else
                    return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        [HttpGet]
        [Route("api/promo_menu_list")]
        public IHttpActionResult Promo_menu_list([FromBody]Dictionary<string, string> dictCustomer)
        {
            // Holds the result; it stays null unless the promo query returns at least one row.
            MenuListInfo menu = null;           
            try
            {
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
               
                // The DAL is called with fixed arguments 0, empty string and 0, so the list does
                // not depend on the caller or the body.
                DataSet _ds_menu_info = _menu_dal.GetPromoMenuList(0, "", 0);
                if (_ds_menu_info != null && _ds_menu_info.Tables.Count > 0 && _ds_menu_info.Tables[0].Rows.Count > 0)
                {
                    // Shaped from the first table only, with the internal-customer flag fixed to
                    // false.
                    menu = new MenuListInfo().GetMenuListObject(_ds_menu_info.Tables[0], false);
                }

                return Ok(menu);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
            
        }

        /// <summary>
        /// Builds the full menu for a caller and a delivery store, flagging signed-in customers so
        /// the shaping code can tell them apart.
        /// </summary>
        [HttpPost]
        [Route("api/get_menu_list")]
        public IHttpActionResult Menu_list_v2([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;
            MenuListInfo menu = null;           
            try
            {
                bool isInternalIdenntifiedCustomer = false;
                int customer_id = 0;
                if (identity.IsAuthenticated)
                    customer_id = int.Parse(identity.FindFirst("customerid").Value);

                // Any positive customer id counts as an identified customer; anonymous callers
                // keep the flag false.
                if (customer_id > 0)
                    isInternalIdenntifiedCustomer = true;

                string thumb_print = dictCustomer["thumb_print"];

                var pin_code = string.Empty; ;
                if (dictCustomer.ContainsKey("pin_code"))
                    pin_code = dictCustomer["pin_code"];
                int ds_id;
                // The delivery store id defaults to 1 when ds_id is absent; a present non-numeric
                // value throws into the catch.
                ds_id = 1;
                if (dictCustomer.ContainsKey("ds_id"))
                    ds_id = int.Parse(dictCustomer["ds_id"]);
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                // The third argument is always 0 here; the caller id, thumb print and store id
                // come from the request.
                DataSet _ds_menu_info = _menu_dal.GetMenuList_v2(customer_id, thumb_print, 0,ds_id);
                // Outcomes: a null DataSet or an empty first table gives an empty MenuListInfo, a
                // DataSet with no tables leaves menu null, and otherwise the menu is built. For
                // example, a result with three tables and five rows in the first produces a
                // populated menu.
                if (_ds_menu_info != null)
                {
                    if (_ds_menu_info.Tables.Count > 0)
                    {
                        if (_ds_menu_info.Tables[0].Rows.Count > 0)
                        {
                            // Requires at least three tables once the first has rows; fewer tables
                            // make Tables[1] or Tables[2] throw into the catch.
                            menu = new MenuListInfo().GetMenuListObject_v2(_ds_menu_info.Tables[0], _ds_menu_info.Tables[1],
                                _ds_menu_info.Tables[2], isInternalIdenntifiedCustomer);
                        }
                        else
                        {
                            menu = new MenuListInfo();
                        }
                    }
                }
                else
                    menu = new MenuListInfo();

                return Ok(menu);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns the detailed view of one menu summary, shaped like the menu list but from four
        /// tables.
        /// </summary>
        [HttpPost]
        [Route("api/get_menu_detail_info")]
        public IHttpActionResult Menu_detail_info([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;
            MenuListInfo menu = null;           
            try
            {
                bool isInternalIdenntifiedCustomer = false;
                int customer_id = 0;
                if (identity.IsAuthenticated)
                    customer_id = int.Parse(identity.FindFirst("customerid").Value);

                if (customer_id > 0)
                    isInternalIdenntifiedCustomer = true;

                string thumb_print = dictCustomer["thumb_print"];
                // menu_summary_id is required and must be an integer; otherwise the request ends
                // in the catch.
                int menu_summary_id = int.Parse(dictCustomer["menu_summary_id"]);

                var pin_code = string.Empty; ;
                if (dictCustomer.ContainsKey("pin_code"))
                    pin_code = dictCustomer["pin_code"];

                int ds_id;
                ds_id = 1;
                if (dictCustomer.ContainsKey("ds_id"))
                    ds_id = int.Parse(dictCustomer["ds_id"]);

                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                // Store id defaults to 1 as in the menu list, and the third argument is again
                // fixed at 0.
                DataSet _ds_menu_info = _menu_dal.GetMenuDetailInfo(customer_id, thumb_print, 0, ds_id, menu_summary_id);
                if (_ds_menu_info != null)
                {
                    // The outcomes match the menu list: null DataSet or no rows gives an empty
                    // MenuListInfo, while zero tables leaves menu null.
                    if(_ds_menu_info.Tables.Count>0)
                    {
                        if (_ds_menu_info.Tables[0].Rows.Count > 0)
                        {
                            // Needs four tables when the first has rows; a shorter result throws
                            // on the missing index.
                            menu = new MenuListInfo().GetMenuDetailInfoObject(_ds_menu_info.Tables[0], _ds_menu_info.Tables[1],
                                _ds_menu_info.Tables[2], _ds_menu_info.Tables[3], isInternalIdenntifiedCustomer);
                        }
                        else
                        {
                            menu = new MenuListInfo();
                        }
                    }
                    
                }
                else
                    menu = new MenuListInfo();

                return Ok(menu);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns the DAL's recommendations for one menu summary as a raw DataSet.
        /// </summary>
        [HttpPost]
        [Route("api/get_recommended_menu_list")]
        public IHttpActionResult GetRecommendedMenuList([FromBody]Dictionary<string, string> dictCustomer)
        {
            DataSet _ds_recommended_menu_list = null;
            try
            {
                // The only input; a missing or non-numeric value gives the 500 ErrorMessage.
                int menu_summary_id = int.Parse(dictCustomer["menu_summary_id"]);
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                _ds_recommended_menu_list = _menu_dal.GetRecommendedMenuList(menu_summary_id);
                if (_ds_recommended_menu_list != null)
                {
                    var table_count = _ds_recommended_menu_list.Tables.Count;
                    return Ok(_ds_recommended_menu_list);
                }
                else
                    return Ok(_ds_recommended_menu_list);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// GET that ignores its body and returns the subscription pattern DataSet unchanged, or
        /// null content.
        /// </summary>
        [HttpGet]
        [Route("api/get_subscription_pattern_info")]
        public IHttpActionResult GetSubscriptionPatternInfo([FromBody]Dictionary<string, string> dictCustomer)
        {
            DataSet _ds_collection = null;
            try
            {
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                _ds_collection = _menu_dal.GetSubscriptionPatternInfo();
                if (_ds_collection != null)
                {
                    var table_count = _ds_collection.Tables.Count;
                    return Ok(_ds_collection);
                }
                else
                    return Ok(_ds_collection);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns the add-on items for one menu summary as the raw DataSet.
        /// </summary>
        [HttpPost]
        [Route("api/get_add_on_menu")]
        public IHttpActionResult Get_AddOn_Menu_List([FromBody]Dictionary<string, string> dictCustomer)
        {
            DataSet _ds_addon_menu = null;            
            try
            {               
                int menu_summary_id = int.Parse(dictCustomer["menu_summary_id"]);

                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();                
                _ds_addon_menu = _menu_dal.Get_AddOn_Menu_by_MenuSummaryId(menu_summary_id);
                // The row count is read but not used for the response; any DataSet, with or
                // without tables or rows, is returned as-is.
                if (_ds_addon_menu != null && _ds_addon_menu.Tables.Count > 0)
                {                    
                    var itemsCount = _ds_addon_menu.Tables[0].Rows.Count;                                    
                    return Ok(_ds_addon_menu);
                }           
               return Ok(_ds_addon_menu);               

            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }

        }

        /// <summary>
        /// Reports the caller's current cart id and kitchen id, or null content when no cart row
        /// exists.
        /// </summary>
        [HttpPost]
        [Route("api/get_user_cart_info")]
        public IHttpActionResult get_user_cart_info([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;
            try
            {
                int customer_id = 0;
                // Same identification as the other actions: customer id from the claim when
                // authenticated, otherwise 0 with the required thumb_print.
                if (identity.IsAuthenticated)
                    customer_id = int.Parse(identity.FindFirst("customerid").Value);
                string thumb_print = dictCustomer["thumb_print"];

                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                DataSet ds = _menu_dal.GetUserCartInfo(customer_id,thumb_print);
                dynamic cart_menu = null;
                if ( ds !=null && ds.Tables.Count>0 && ds.Tables[0].Rows.Count>0)
                {
                    // A JObject used as dynamic lets the two columns be set as named properties;
                    // only the first row's cartID and kitchenID are read.
                    cart_menu = new JObject();
                    cart_menu.cart_id = ds.Tables[0].Rows[0]["cartID"];
                    cart_menu.kitchen_id = ds.Tables[0].Rows[0]["kitchenID"];
                }
                return Ok(cart_menu);           
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns a single menu entry by summary id, shaped by the same routine as the promo list.
        /// </summary>
        [HttpPost]
        [Route("api/get_menu_info_by_id")]
        public IHttpActionResult menuInfobyId([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = base.User.Identity as ClaimsIdentity;
            MenuListInfo menu = null;           
            try
            {
                bool isInternalIdenntifiedCustomer = false;
                int customer_id = 0;
                if (identity.IsAuthenticated)
                    customer_id = int.Parse(identity.FindFirst("customerid").Value);

                if (customer_id > 0)
                    isInternalIdenntifiedCustomer = true;

                string thumb_print = dictCustomer["thumb_print"];
                // Kitchen id defaults to 1 when the key is absent; the else branch sets the same
                // default again.
                int kitchen_id = 1;
                if (dictCustomer.ContainsKey("kitchen_id"))
                    kitchen_id = int.Parse(dictCustomer["kitchen_id"]);
                else
                    kitchen_id = 1;
                // menu_summary_id is required; a missing or non-numeric value ends in the catch.
                int menu_summary_id = int.Parse(dictCustomer["menu_summary_id"]);
                MT_MenuInfoDAL _menu_dal = new MT_MenuInfoDAL();
                // Argument order is customer id, thumb print, a fixed 0, kitchen id, then menu
                // summary id.
                DataSet _ds_menu_info = _menu_dal.GetMenuInfoById(customer_id, thumb_print, 0, kitchen_id, menu_summary_id);
                if (_ds_menu_info != null && _ds_menu_info.Tables.Count > 0 && _ds_menu_info.Tables[0].Rows.Count > 0)
                {
                    // Only the first table is used, and menu stays null, giving null content, when
                    // it has no rows.
                    menu = new MenuListInfo().GetMenuListObject(_ds_menu_info.Tables[0], isInternalIdenntifiedCustomer);
                }


                return Ok(menu);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage();
                err.error = "InternalServerError";
                err.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }
    }
}
