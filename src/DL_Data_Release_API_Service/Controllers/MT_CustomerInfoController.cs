/*
 * Web API actions for a shopping cart, placed orders, add-on choices, delivery slots and promo
 * codes. Each action reads string values from a JSON body dictionary and, when the caller is
 * authenticated, takes the customer id and name from the claims identity. It then calls a fresh
 * MT_Customerinfo_DAL and shapes the DataSet or string it returns into the HTTP response.
 * Cart-returning actions pass the first five tables of the DataSet to
 * CartMenuListInfo.GetCartMenuListObject. Actions wrapped in try/catch turn any exception into a
 * 500 ErrorMessage that carries the exception text, and no state is shared between requests.
 */
using RalvoRa.DAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using System.Data;
using System.Dynamic;

namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {
        /// <summary>
        /// Adds a menu item to a cart for signed-in or anonymous callers: an authenticated identity
        /// supplies the customer id and cart name, otherwise the customer id stays 0 and the
        /// thumb_print value names the cart.
        /// </summary>
        [HttpPost]
        [Route("api/add_update_cart")]
        public IHttpActionResult Add_update_cart([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            // Stays null unless the DataSet has more than one table and rows in its first table,
            // in which case Ok(null) is returned.
            CartMenuListInfo lstCustomerinfo = null;
            DataSet dsBookedMenu = null;
            try
            {
                int iCustomerId = 0;
                int iCartId = 0;
                string sCartName = string.Empty;
                if (identity.IsAuthenticated)
                {
                    // FindFirst returns null when the customerid claim is absent, so .Value
                    // throws, and a non-numeric claim makes int.Parse throw; either way the catch
                    // below returns a 500.
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                    sCartName = identity.Name;
                }
                else 
                {
                    // The dictionary indexer throws KeyNotFoundException when thumb_print is
                    // missing, which also ends in the 500 response.
                    sCartName = dictCustomer["thumb_print"];
                }
                
                // cart_detail_id is optional here: absent or non-numeric values leave iCartId at
                // 0, e.g. "12" gives 12 while "abc" or a missing key gives 0.
                if(dictCustomer.ContainsKey("cart_detail_id"))
                    if(!int.TryParse(dictCustomer["cart_detail_id"], out iCartId))
                        iCartId = 0;
                
                // Read for every caller, including signed-in ones, so thumb_print must be present
                // in each request; it goes to the DAL separately from the cart name.
                string sThumb = dictCustomer["thumb_print"];
                // menu_summary_id is required and must be a valid integer; a value such as "x"
                // throws FormatException and produces a 500.
                int iMenuSummaryId = int.Parse(dictCustomer["menu_summary_id"]);
                // Each call passes a single unit to the DAL, so adding the same item twice means
                // two requests.
                int iQuantity = 1;
                // false selects the add/update path of the shared DAL method; remove_cart_meu
                // calls the same method with true.
                bool isDelete = false;

                if (isDelete && iCartId == 0)
                    throw new Exception("input param cart_details_id can't be empty");

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                dsBookedMenu = obj.Add_update_cart(iCustomerId, sThumb, iMenuSummaryId, iCartId, iQuantity, isDelete, sCartName);

                if (dsBookedMenu != null && dsBookedMenu.Tables.Count > 0)
                {
                    // Two or more tables mean a cart result; indexing Tables[0] through Tables[4]
                    // needs at least five tables, otherwise IndexOutOfRangeException leads to a
                    // 500.
                    if (dsBookedMenu.Tables.Count > 1)
                    {
                        if (dsBookedMenu.Tables[0].Rows.Count > 0)
                        {
                            lstCustomerinfo = new CartMenuListInfo().GetCartMenuListObject(dsBookedMenu.Tables[0], dsBookedMenu.Tables[1], dsBookedMenu.Tables[2], dsBookedMenu.Tables[3], dsBookedMenu.Tables[4]);
                        }
                    }
                    else
                    {
                        // A single-table result is answered with 400 BadRequest, error type
                        // UnauthorizedError and the generic description "Error"; a null or
                        // table-less DataSet instead falls through to Ok with null.
                        ErrorMessage errMsg = new ErrorMessage();
                        errMsg.error = Constants.enErorTypes.UnauthorizedError.ToString();
                        errMsg.error_description = "Error";
                        return Content(HttpStatusCode.BadRequest, errMsg);
                    }
                }
                return Ok(lstCustomerinfo);
            }
            catch (Exception ex)
            {
                // Shared error shape used by the catch blocks in this class: error type name plus
                // the exception message appended to a fixed prefix.
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Removes one cart line through the same DAL method as Add_update_cart, with the delete
        /// flag set and the same signed-in or thumb_print cart naming.
        /// </summary>
        [HttpPost]
        [Route("api/remove_cart_menu")]
        public IHttpActionResult remove_cart_meu([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            CartMenuListInfo lstCustomerinfo = null;
            DataSet dsBookedMenu = null;
            try
            {
                int iCustomerId = 0;
                int iCartId = 0;
                string sCartName = string.Empty;
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                    sCartName = identity.Name;
                }
                else
                {
                    sCartName = dictCustomer["thumb_print"];
                }
                
                // The indexer requires the cart_detail_id key even though an empty value is
                // allowed past this check; a comma list such as "5,9" means several customized
                // lines and is refused with 403 and InputError, while "5" continues.
                if (!String.IsNullOrEmpty(dictCustomer["cart_detail_id"]))
                    if(dictCustomer["cart_detail_id"].Split(',').Length>1)
                    {
                        ErrorMessage errMsg1 = new ErrorMessage();
                        errMsg1.error = Constants.enErorTypes.InputError.ToString();
                        errMsg1.error_description = "This item has multiple customization added. Remove the correct item from the cart section.";
                        return Content(HttpStatusCode.Forbidden, errMsg1);
                    }

                // An empty or non-numeric value leaves iCartId at 0, which the guard below
                // rejects.
                if(!int.TryParse(dictCustomer["cart_detail_id"], out iCartId))
                    iCartId = 0;

                string sThumb = dictCustomer["thumb_print"];
                int iMenuSummaryId = int.Parse(dictCustomer["menu_summary_id"]);
                int iQuantity = 1;
                bool isDelete = true;

                // With isDelete true a 0 id throws, and the catch reports it as a 500 whose
                // description includes this message.
                if (isDelete && iCartId == 0)
                    throw new Exception("input param cart_details_id can't be empty");

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                dsBookedMenu = obj.Add_update_cart(iCustomerId, sThumb, iMenuSummaryId, iCartId, iQuantity, isDelete, sCartName);
                // A null DataSet, or a first table with no rows, returns an empty
                // CartMenuListInfo; a DataSet with zero tables skips both branches and returns Ok
                // with null.
                if (dsBookedMenu != null)
                {
                    if (dsBookedMenu.Tables.Count > 0)
                    {
                        if (dsBookedMenu.Tables[0].Rows.Count > 0)
                        {
                            lstCustomerinfo = new CartMenuListInfo().GetCartMenuListObject(dsBookedMenu.Tables[0], dsBookedMenu.Tables[1], dsBookedMenu.Tables[2], dsBookedMenu.Tables[3], dsBookedMenu.Tables[4]);
                        }
                        else 
                        {
                            return Ok(new CartMenuListInfo());
                        }
                    }
                }
                else
                {
                    return Ok(new CartMenuListInfo());
                }
                return Ok(lstCustomerinfo);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Cancels a whole order; any of the listed roles may call it.
        /// </summary>
        [Authorize(Roles = "user,sa,admin,customersupport,logistics,delivery,sales,finance,chef")]
        [HttpPost]
        [Route("api/cancel_order")]
        public IHttpActionResult cancel_order([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            // Read before the try block, so a failure here does not produce the ErrorMessage
            // response built in the catch.
            string roleId = identity.FindFirst("roleid").Value;
            try
            {
                int iCustomerId = 0;
                int iOrderId = 0;
                string sUser = string.Empty;
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                    // Role id "2" passes the identity name unchanged; every other role passes it
                    // with an "admin_" prefix, e.g. "jdoe" becomes "admin_jdoe".
                    if (roleId == "2")
                    {
                        sUser = identity.Name;
                    }
                    else
                    {
                        sUser = "admin_" + identity.Name;
                    }
                }
                
                // order_id must be present as a key; a non-numeric value reaches the DAL as 0.
                if (!int.TryParse(dictCustomer["order_id"], out iOrderId))
                    iOrderId = 0;

                string sReason = string.Empty;
                // The cancel reason is optional and defaults to an empty string.
                if (dictCustomer.ContainsKey("reason_for_cancel")) 
                { 
                    sReason = dictCustomer["reason_for_cancel"];
                }

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                // Whatever string the DAL returns is wrapped in ReturnMessage and sent with 200,
                // with no check on its content.
                var result = obj.CancelOrder(iCustomerId, iOrderId, sUser, sReason);
                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = result;
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Cancels an order for a selected date, for callers in the user role.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/cancel_cart_order")]
        public IHttpActionResult cancel_cart_order([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            try
            {
                int iCustomerId = 0;
                int iOrderId = 0;
                string sUser = string.Empty;
                // Parsed first, with the server's current culture; a missing key or unparsable
                // date throws and becomes a 500 before any claim is read.
                DateTime dtSelectedDate = DateTime.Parse(dictCustomer["date_selected"]);
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                    sUser = identity.Name;
                }

                // A non-numeric order_id reaches the DAL as 0.
                if (!int.TryParse(dictCustomer["order_id"], out iOrderId))
                    iOrderId = 0;

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                var result = obj.updateCancelOrder(iCustomerId, iOrderId, sUser, dtSelectedDate);
                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = result;
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Removes an item from a placed order for a selected date and returns the resulting
        /// cart-shaped data.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/remove_order_menu")]
        public IHttpActionResult remove_order_menu([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            CartMenuListInfo lstCustomerinfo = null;
            DataSet dsBookedMenu = null;
            try
            {
                int iCustomerId = 0;
                int iCartId = 0;
                string sUser = string.Empty;
                // Same date parsing and failure behavior as cancel_cart_order.
                DateTime dtSelectedDate = DateTime.Parse(dictCustomer["date_selected"]);

                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                    sUser = identity.Name;
                }
                
                // Unlike remove_cart_meu, a 0 id from a non-numeric value is passed to the DAL
                // instead of being rejected.
                if(!int.TryParse(dictCustomer["cart_detail_id"], out iCartId))
                    iCartId = 0;
                
                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                dsBookedMenu = obj.removeMenuItem(iCustomerId, iCartId, sUser, dtSelectedDate);

                // Same result handling as remove_cart_meu: null DataSet or empty first table gives
                // an empty CartMenuListInfo, zero tables gives Ok with null.
                if (dsBookedMenu != null)
                {
                    if (dsBookedMenu.Tables.Count > 0)
                    {
                        if (dsBookedMenu.Tables[0].Rows.Count > 0)
                        {
                            lstCustomerinfo = new CartMenuListInfo().GetCartMenuListObject(dsBookedMenu.Tables[0], dsBookedMenu.Tables[1], dsBookedMenu.Tables[2], dsBookedMenu.Tables[3], dsBookedMenu.Tables[4]);
                        }
                        else
                        {
                            return Ok(new CartMenuListInfo());
                        }
                    }
                }
                else
                {
                    return Ok(new CartMenuListInfo());
                }
                return Ok(lstCustomerinfo);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }


        /// <summary>
        /// Passes the customer id, thumb_print and cart name to Update_cart_user_info and reports
        /// success or failure from its string result.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_cart_user")]
        public IHttpActionResult Update_cart_user([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            string result = string.Empty;
            try
            {
                int iCustomerId = 0;
                string sCartName = string.Empty;
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                    sCartName = identity.Name;                    
                }
                else
                {
                    sCartName = dictCustomer["thumb_print"];
                }

                string sThumb = dictCustomer["thumb_print"];

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                result = obj.Update_cart_user_info(iCustomerId, sThumb, sCartName);

                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = result;
                // Only the exact string "success" yields 200; any other result throws a
                // parameterless Exception, so the 500 description carries its default message and
                // the DAL's text is not returned.
                if (result == "success")
                {
                    return Ok(retMsg);
                }
                else 
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }
        

        /// <summary>
        /// Returns the cart for the caller, looked up by customer id and thumb_print.
        /// </summary>
        [HttpPost]
        [Route("api/get_cart_info_list")]
        public IHttpActionResult Get_cart_info_list([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            // Initialized to an empty object so that a missing or empty cart returns an empty
            // CartMenuListInfo rather than null.
            CartMenuListInfo lstCustomerinfo = new CartMenuListInfo();
            DataSet dsBookedMenu = null;
            try
            {
                int iCustomerId = 0;
                // Anonymous callers keep customer id 0, so the DAL receives only the thumb_print
                // to find the cart.
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                }

                string sThumb = dictCustomer["thumb_print"];

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                dsBookedMenu = obj.GetCartInfoList(iCustomerId, sThumb);
                // Every non-matching case falls through to the empty object created above; only
                // rows in the first table trigger the five-table mapping.
                if (dsBookedMenu != null)
                {
                    if (dsBookedMenu.Tables.Count > 0)
                    {
                        if (dsBookedMenu.Tables[0].Rows.Count > 0)
                        {
                            lstCustomerinfo = new CartMenuListInfo().GetCartMenuListObject(dsBookedMenu.Tables[0], dsBookedMenu.Tables[1], dsBookedMenu.Tables[2], dsBookedMenu.Tables[3], dsBookedMenu.Tables[4]);
                        }
                    }
                }
                return Ok(lstCustomerinfo);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Returns the add-ons chosen for a cart line as the raw DataSet, serialized by the Web API
        /// formatter.
        /// </summary>
        [HttpPost]
        [Route("api/get_chosen_addon_cart")]
        public IHttpActionResult Get_addon_chosen_cart([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            string addon_ids = string.Empty;
            try
            {
 
                int iCartId;
                // All three keys must exist in the body; each value that is not an integer is sent
                // to the DAL as 0.
                if (!int.TryParse(dictCustomer["cart_id"], out iCartId))
                    iCartId = 0;
                int iMenuSummaryId;
                if (!int.TryParse(dictCustomer["menu_summary_id"], out iMenuSummaryId))
                    iMenuSummaryId = 0;
                int iCartDetailId;
                if (!int.TryParse(dictCustomer["cart_detail_id"], out iCartDetailId))
                    iCartDetailId = 0;

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                DataSet dtaddon_list = obj.Get_addon_menu_chosen_list(iCartId, iMenuSummaryId, iCartDetailId);
                return Ok(dtaddon_list);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Reports the first add-on combination the DAL finds for a menu item in a cart, as an
        /// object with addon_menu and addon_ids.
        /// </summary>
        [HttpPost]
        [Route("api/check_repeated_addon")]
        public IHttpActionResult Check_repeated_addon([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            try
            {
                int cart_id;
                // cart_id is lenient and becomes 0 when not numeric, while menu_summary_id and
                // cart_detail_id below use int.Parse and throw on bad input, giving a 500.
                if (!int.TryParse(dictCustomer["cart_id"], out cart_id))
                    cart_id = 0;

                int menu_summary_id = int.Parse(dictCustomer["menu_summary_id"]);
                int cart_detail_id = int.Parse(dictCustomer["cart_detail_id"]);

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                DataSet ds = obj.check_repeat_addon_for_menu(cart_id, menu_summary_id, cart_detail_id);
                // ExpandoObject lets the response carry exactly two named properties without a
                // dedicated class.
                dynamic retcheck = new ExpandoObject();
                // A null DataSet would throw here and be reported as a 500.
                if (ds.Tables.Count > 0)
                {
                    if(ds.Tables[0].Rows.Count>0)
                    {
                        // Only the first row is read; both properties become empty strings when
                        // there are no tables or no rows.
                        retcheck.addon_menu = ds.Tables[0].Rows[0]["menu_name"].ToString();
                        retcheck.addon_ids = ds.Tables[0].Rows[0]["addon_ids"].ToString();
                    }
                    else 
                    {
                        retcheck.addon_menu = string.Empty;
                        retcheck.addon_ids = string.Empty;
                    }
                }
                else 
                {
                    retcheck.addon_menu = string.Empty;
                    retcheck.addon_ids = string.Empty;
                }

                return Ok(retcheck);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }

        /// <summary>
        /// Returns delivery slot data for the date in date_selected as the raw DataSet.
        /// </summary>
        [HttpPost]
        [Route("api/get_delivery_slots")]
        public IHttpActionResult getDeliverySlots([FromBody] Dictionary<string, string> dictCustomer)
        {

            // No try/catch surrounds this action, so a missing key or bad date propagates to the
            // framework's default error handling instead of the ErrorMessage shape.
            DateTime dtdateSelected = DateTime.Parse(dictCustomer["date_selected"]);
            MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
            DataSet slotinfo = obj.getDeliverySlotInfo(dtdateSelected);
            return Ok(slotinfo);

        }

        /// <summary>
        /// Returns the promo code list as the raw DataSet; the request body is not used for the
        /// lookup.
        /// </summary>
        [HttpGet]
        [Route("api/get_promocode_list")]
        public IHttpActionResult getPromoCodeList([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            if (identity.IsAuthenticated)
            {
                int.Parse(identity.FindFirst("customerid").Value);
            }

            MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
            DataSet promoinfo = obj.getPromoCodeList();
            return Ok(promoinfo);

        }

        /// <summary>
        /// Applies a promo code to the caller's cart and returns the updated cart.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/apply_verify_promocode")]
        public IHttpActionResult Apply_Verify_PromoCode([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            // Starts as an empty object, so an empty result returns an empty CartMenuListInfo
            // rather than null.
            CartMenuListInfo lstCustomerinfo = new CartMenuListInfo();
            DataSet dsBookedMenu = null;
            try
            {
                int iCustomerId = 0;
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                }

                // promo_code is required; a missing key throws and becomes a 500.
                string sPromocode = dictCustomer["promo_code"];

                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                dsBookedMenu = obj.Applyverifypromocode(iCustomerId, sPromocode);
                if (dsBookedMenu != null)
                {
                    if (dsBookedMenu.Tables.Count > 0)
                    {
                        if (dsBookedMenu.Tables[0].Rows.Count > 0)
                        {
                            lstCustomerinfo = new CartMenuListInfo().GetCartMenuListObject(dsBookedMenu.Tables[0], dsBookedMenu.Tables[1], dsBookedMenu.Tables[2], dsBookedMenu.Tables[3], dsBookedMenu.Tables[4]);
                        }
                    }
                }
                return Ok(lstCustomerinfo);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }
        /// <summary>
        /// Clears the promo code from the caller's cart using only the customer id; the request
        /// body is not read.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/remove_promocode")]
        public IHttpActionResult Remove_PromoCode([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = User.Identity as ClaimsIdentity;
            CartMenuListInfo lstCustomerinfo = new CartMenuListInfo();
            DataSet dsBookedMenu = null;
            try
            {
                int iCustomerId = 0;
                if (identity.IsAuthenticated)
                {
                    iCustomerId = int.Parse(identity.FindFirst("customerid").Value);
                }


                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                // Result handling matches Apply_Verify_PromoCode: rows in the first table give the
                // mapped cart, anything else the empty object.
                dsBookedMenu = obj.removePromocode(iCustomerId);
                if (dsBookedMenu != null)
                {
                    if (dsBookedMenu.Tables.Count > 0)
                    {
                        if (dsBookedMenu.Tables[0].Rows.Count > 0)
                        {
                            lstCustomerinfo = new CartMenuListInfo().GetCartMenuListObject(dsBookedMenu.Tables[0], dsBookedMenu.Tables[1], dsBookedMenu.Tables[2], dsBookedMenu.Tables[3], dsBookedMenu.Tables[4]);
                        }
                    }
                }
                return Ok(lstCustomerinfo);
            }
            catch (Exception ex)
            {
                ErrorMessage errMsg = new ErrorMessage();
                errMsg.error = Constants.enErorTypes.InternalServerError.ToString();
                errMsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errMsg);
            }
        }
    }
}
