/*
 * Serves the HTTP API that staff clients use for menu and kitchen setup, image upload, order
 * dispatch and delivery tracking, and customer and cart handling on a customer's behalf, along
 * with payment capture and payment links. Nearly every action follows one pattern: read string
 * values from a JSON body, parse them, create a new data-access object for that single call, and
 * return its DataSet or status text. The controller has no fields, so requests share no state.
 * Most actions turn any failure into a 500 response whose ErrorMessage description carries the
 * exception text, and many throw on a bad DAL return code just to reach that path. Payment work
 * goes to the Razorpay API, either through its client library or through raw HTTP requests with
 * Basic authentication.
 */
using RalvoRa.DAO;
using RalvoRa.Models;
using RalvoRa.OAuth;
using Newtonsoft.Json;
using Razorpay.Api;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace RalvoRa.Controllers
{
    /// <summary>
    /// Each action sets its own role list through an Authorize attribute. Kitchen, logistics and
    /// delivery roles reach only the order-flow actions, and customersupport also reaches the
    /// customer, cart and payment actions. Every action creates its DAL object inside the call and
    /// lets it go when the call ends.
    /// </summary>
    public class MT_Admin_MenuController : ApiController
    {
        /// <summary>
        /// Parses date_selected with DateTime.Parse under the server's current culture and echoes
        /// the day, the month and the short date string, so the reply shows how this server reads a
        /// given date text. A missing key or unparsable text lands in the catch and yields a 500
        /// response.
        /// </summary>
        [HttpPost()]
        [Route("api/check_datetime")]
        public IHttpActionResult check_datetime([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                DateTime now = DateTime.Parse(dictCustomer["date_selected"]);
                string msg = "Day : " + now.Day.ToString() + " ; Month : " + now.Month.ToString() + " ; Full Dateformat : " + now.ToShortDateString();
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// A GET action that declares a [FromBody] dictionary but never reads it. The DAL DataSet
        /// is returned unchanged, and Json.NET writes a DataSet as an object keyed by table name,
        /// with each table as an array of row objects.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpGet()]
        [Route("api/get_food_category_list")]
        public IHttpActionResult Get_Food_Category_List([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                MT_AdminMenu_DAL objDAL = new MT_AdminMenu_DAL();
                DataSet ds = objDAL.getFoodCategoryList();
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Same shape as the food-category list: no input is read, and the menu-section DataSet
        /// goes back as the DAL built it.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpGet()]
        [Route("api/get_menu_section_list")]
        public IHttpActionResult Get_Menu_Section_List([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getMenuSectionList();
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Shares the route template api/get_admin_menu_list with Admin_Menu_list further down. Web
        /// API picks between the two by HTTP method, GET here and POST there. This one reads no
        /// input and returns the admin menu DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpGet()]
        [Route("api/get_admin_menu_list")]
        public IHttpActionResult GetAdminMenuList([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminMenuList();
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }
        /// <summary>
        /// menu_id is required and must be an integer. int.Parse throws on empty or non-numeric
        /// text, a missing key throws KeyNotFoundException, and either exception becomes the 500
        /// response.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_menu_info")]
        public IHttpActionResult GetAdminMenuInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                int menu_id = int.Parse(dictCustomer["menu_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminMenuInfo(menu_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Same menu_id rule as GetAdminMenuInfo. Returns the price-list DataSet for that one menu
        /// id unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_menu_ds_price_list")]
        public IHttpActionResult Get_Menu_Ds_Price_List([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                int menu_id = int.Parse(dictCustomer["menu_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getMenuDsPriceList(menu_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }
        /// <summary>
        /// Returns the add-on menu DataSet for the menu named by menu_id. The id is parsed with the
        /// same strictness as the other menu_id reads, so bad text ends in a 500.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_addon_menu_list")]
        public IHttpActionResult GetAdminAddonMenuList([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                Int32 menu_id = Int32.Parse(dictCustomer["menu_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminAddonMenuList(menu_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Reads a multipart request, keeps the first file part and renames it on disk to a random
        /// name that keeps the client's extension. Only the new file name, with no directory, goes
        /// back in retMessage. If the request carries no file part, the response is still 200 with
        /// an empty retMessage. Any further file parts stay under the names the provider gave them.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/upload_menu_image")]
        public async Task<IHttpActionResult> Upload_Menu_Image()
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                // MapPath turns the app-relative images folder into a physical directory. The
                // stream provider needs a physical path because it writes each file part straight
                // to disk.
                string strUploadFilePath = System.Web.HttpContext.Current.Server.MapPath("~/images");
                string newRandFileName = string.Empty;
                MultipartFormDataStreamProvider provider = new MultipartFormDataStreamProvider(strUploadFilePath);
                // When this await finishes, every file part already exists on disk. FileData lists
                // each saved part with its headers and its LocalFileName.
                await Request.Content.ReadAsMultipartAsync(provider);
                if (provider.FileData.Count > 0 && provider.FileData[0] != null)
                {
                    MultipartFileData item = provider.FileData[0];
                    // The code expects the Content-Disposition file name wrapped in double quotes
                    // and cuts the first and last character, so a quoted dish.jpg becomes
                    // dish.jpg. A null name, or one shorter than two characters, throws here and
                    // goes to the 500 path.
                    var fileName = item.Headers.ContentDisposition.FileName.Substring(1, item.Headers.ContentDisposition.FileName.Length - 2);
                    string strLocalDirectory = Path.GetDirectoryName(item.LocalFileName);
                    if (strLocalDirectory != null)
                    {
                        // GetRandomFileName returns a random name with its own extension, and
                        // ChangeExtension swaps that extension for the uploaded one. For example,
                        // a random k3jd9x2a.qwe combined with dish.jpg becomes k3jd9x2a.jpg in the
                        // same folder.
                        string newFileName = Path.Combine(strLocalDirectory, Path.GetRandomFileName());
                        string extension = Path.GetExtension(fileName);
                        string newFileExtension = Path.ChangeExtension(newFileName, extension);
                        // Moving rather than copying leaves no second copy under the provider's
                        // generated name. File.Move throws if the target already exists, and that
                        // exception also ends in the 500 response.
                        File.Move(item.LocalFileName, newFileExtension);      // move uploaded file 
                        newRandFileName = Path.GetFileName(newFileExtension);
                    }
                }
                ReturnMessage msg = new ReturnMessage();
                msg.retMessage = newRandFileName;
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Runs the same upload-and-rename flow as Upload_Menu_Image but carries no role attribute.
        /// It reads the first value of an optional testkey header before it processes the upload.
        /// </summary>
        [HttpPost()]
        [Route("api/test_upload_image")]
        public async Task<IHttpActionResult> test_Upload_Image()

        {
            try
            {
                HttpRequestHeaders headers = Request.Headers;
                if (headers.Contains("testkey"))
                {
                    string token = headers.GetValues("testkey").First();
                }

                string strUploadFilePath = System.Web.HttpContext.Current.Server.MapPath("~/images");
                string newRandFileName = string.Empty;
                MultipartFormDataStreamProvider provider = new MultipartFormDataStreamProvider(strUploadFilePath);
                await Request.Content.ReadAsMultipartAsync(provider);
                // Same first-part selection, quote stripping and random rename as
                // Upload_Menu_Image. The returned text is the final file name inside the images
                // folder.
                if (provider.FileData.Count > 0 && provider.FileData[0] != null)
                {
                    MultipartFileData item = provider.FileData[0];
                    var fileName = item.Headers.ContentDisposition.FileName.Substring(1, item.Headers.ContentDisposition.FileName.Length - 2);
                    string strLocalDirectory = Path.GetDirectoryName(item.LocalFileName);
                    if (strLocalDirectory != null)
                    {
                        string newFileName = Path.Combine(strLocalDirectory, Path.GetRandomFileName());
                        string extension = Path.GetExtension(fileName);
                        string newFileExtension = Path.ChangeExtension(newFileName, extension);
                        File.Move(item.LocalFileName, newFileExtension);      // move uploaded file 
                        newRandFileName = Path.GetFileName(newFileExtension);
                    }
                }
                ReturnMessage msg = new ReturnMessage();
                msg.retMessage = newRandFileName;
                return Ok(msg);

            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }





        /// <summary>
        /// Builds an MT_MenuInfo from the body and hands it to a single DAL call that covers both
        /// add and update. A menu_id that is missing or not an integer becomes 0. The DAL return
        /// code decides the outcome: 0 fails, -1 reports a duplicate menu name, and any other value
        /// is sent back as text in retMessage.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_admin_menu_info")]
        public IHttpActionResult add_update_AdminMenuInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int menu_id = 0;
                // TryParse already sets menu_id to 0 when it fails, and the explicit reset leaves
                // the same value.
                if (dictCustomer.ContainsKey("menu_id"))
                {
                    if (!int.TryParse(dictCustomer["menu_id"], out menu_id))
                    { menu_id = 0; }
                }

                MT_MenuInfo menu = new RalvoRa.Models.MT_MenuInfo();
                menu.menu_id = menu_id;
                // These keys are required, and a missing one throws KeyNotFoundException into the
                // 500 path. The body key menu_category_id fills meal_category_id. Int16.Parse
                // limits the category and section ids to -32768..32767, and Boolean.Parse accepts
                // only true or false text, in any letter case.
                menu.menu_name = dictCustomer["menu_name"];
                menu.menu_description = dictCustomer["menu_description"];
                menu.meal_category_id = Int16.Parse(dictCustomer["menu_category_id"]);
                menu.menu_section_id = Int16.Parse(dictCustomer["menu_section_id"]);
                menu.meal_type = dictCustomer["meal_type"];
                menu.is_add_on = Boolean.Parse(dictCustomer["is_add_on"]);
                // status is forced to true on every save, so this endpoint cannot deactivate a
                // menu. update_by comes from the authenticated identity, not from the body.
                menu.status = true;
                menu.update_by = identity.Name;
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                int ret = objDAL.Add_Update_Admin_Menu_info(menu);
                ReturnMessage msg = new ReturnMessage();
                // Worked outcomes: a return of 57 gives retMessage "57". A return of 0 throws a
                // plain Exception, whose default message ends up in error_description. A return of
                // -1 puts "Menu Name Duplicate Entry" in the description.
                if (ret == 0)
                {
                    throw new Exception();
                }
                else if (ret == -1)
                {
                    throw new Exception("Menu Name Duplicate Entry");
                }
                else
                {
                    msg.retMessage = ret.ToString();
                }
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }



        /// <summary>
        /// Saves an image path against a menu. menu_media_id falls back to 0 when it is absent or
        /// not numeric, while menu_id and image_path are required. A DAL result of 0 becomes a 500,
        /// and any other value goes back as text in retMessage.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_admin_menu_media_info")]
        public IHttpActionResult addUpdateAdminMenuMediaInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int menu_media_id = 0;
                if (dictCustomer.ContainsKey("menu_media_id"))
                {
                    if (!int.TryParse(dictCustomer["menu_media_id"], out menu_media_id))
                    { menu_media_id = 0; }
                }


                int menu_id = int.Parse(dictCustomer["menu_id"]);
                string image_path = dictCustomer["image_path"];
                string update_by = identity.Name;

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                int ret = objDAL.Add_Admin_Menu_Media_Info(menu_media_id, menu_id, image_path, update_by);
                ReturnMessage msg = new ReturnMessage();
                if (ret == 0)
                {
                    throw new Exception();
                }
                msg.retMessage = ret.ToString();
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }


        /// <summary>
        /// Takes a JSON array instead of a dictionary and flattens it into one delimited string, so
        /// the DAL receives every row in a single call. Each item becomes ten comma-separated
        /// fields in a fixed order, from menu_id to mrp_after_discount, and items are joined with a
        /// pipe. The DAL must split the string in that same order.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_kitchen_price_info")]
        public IHttpActionResult add_Update_Kitchen_Price_Info([FromBody] List<menu_kitchen_price_info> kitchen_price_list)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {

                string userId = identity.Name;
                // string.Join over objects calls ToString on each value. Booleans therefore appear
                // as True or False and numbers follow the server culture's format. A field whose
                // text contains a comma or a pipe would shift every later field the DAL reads.
                var commaList = kitchen_price_list.Select(p => string.Join(",", p.menu_id, p.menu_kitchen_info_id, p.kitchenId, p.menu_pricing_id,
                                                        p.menu_cost, p.kitchen_status, p.mrp_cost, p.discount_value, p.discount_unit, p.mrp_after_discount));
                // Two items give the form a1,b1,...,j1|a2,b2,...,j2. An empty list gives an empty
                // string, which still goes to the DAL.
                string logins = String.Join("|", commaList);


                MT_AdminMenu_DAL objDAL = new MT_AdminMenu_DAL();
                string ret = objDAL.Add_Update_Menu_Kitchen_Price_Info(logins, userId);

                ReturnMessage msg = new ReturnMessage();
                // Only the exact reply success counts. Any other text, including null, raises a
                // bare exception, which becomes the 500 response.
                if (ret != "success")
                {
                    throw new Exception();
                }
                msg.retMessage = ret;
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Checks the list before anything is written: it must hold at least one item, and at least
        /// one item must have slot_status true. For example, three items that are all false are
        /// rejected, with "Please select atleast one slot" in the 500 description. A body that
        /// binds to null throws NullReferenceException at the Count check, which also ends in a
        /// 500.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_menu_ds_slot_info")]
        public IHttpActionResult add_Update_Menu_Ds_Slot_Info([FromBody] List<menu_kitchen_slot_info> Menu_kitchen_Slot_list)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                if (Menu_kitchen_Slot_list.Count == 0)
                {
                    throw new Exception("Please select atleast one slot");
                }
                int count = 0;
                foreach (var item in Menu_kitchen_Slot_list)
                {
                    if (item.slot_status == true)
                        count = count + 1;
                }
                if (count == 0)
                {
                    throw new Exception("Please select atleast one slot");
                }
                string userId = identity.Name;
                // Four fields per slot, using the same comma and pipe layout as the kitchen price
                // list. The booleans are written as True or False.
                var commaList = Menu_kitchen_Slot_list.Select(p => string.Join(",", p.ds_menu_time_slot_mapping_id, p.mdsi_id, p.ds_working_time_id, p.slot_status));
                string logins = String.Join("|", commaList);
                MT_AdminMenu_DAL objDAL = new MT_AdminMenu_DAL();
                string ret = objDAL.Add_Update_Menu_Kitchen_Slot_Info(logins, userId);
                ReturnMessage msg = new ReturnMessage();
                if (ret != "success")
                {
                    throw new Exception();
                }
                msg.retMessage = ret;
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Flattens add-on mappings the same way as the price and slot lists, with four fields per
        /// item joined by pipes. There is no check for an empty list, so an empty array sends an
        /// empty string to the DAL. Only the exact reply success counts as success.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_menu_addon")]
        public IHttpActionResult add_Update_Meu_Addon([FromBody] List<menu_addon_info> menu_addon_list)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {

                string userId = identity.Name;
                var commaList = menu_addon_list.Select(p => string.Join(",", p.menu_id, p.add_on_menu_id, p.menu_add_on_mapping_id, p.addon_status));
                string logins = String.Join("|", commaList);


                MT_AdminMenu_DAL objDAL = new MT_AdminMenu_DAL();
                string ret = objDAL.Add_Update_Menu_AddOn(logins, userId);

                ReturnMessage msg = new ReturnMessage();
                if (ret != "success")
                {
                    throw new Exception();
                }
                msg.retMessage = ret;
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }


        /// <summary>
        /// ds_id and order_date are required, and order_date is parsed in the server culture. The
        /// user name is resolved before the try block, so an exception from that lookup does not
        /// become the ErrorMessage response.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_order_list")]
        public IHttpActionResult GetAdminOrderList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                int ds_id = int.Parse(dictCustomer["ds_id"]);
                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminOrderList(ds_id, order_date);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// A GET action that reads no input and returns the delivery-area DataSet unchanged. As in
        /// GetAdminOrderList, the user name lookup runs outside the try block.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpGet()]
        [Route("api/get_admin_delivery_area_list")]
        public IHttpActionResult GetAdminDeliveryAreaList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminDeliveryAreaList();
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// All five body keys are required, and delivery_area_id is passed as given with no
        /// default. The authenticated name goes in as add_by, and only the exact DAL reply success
        /// avoids the 500 path.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_delivery_area")]
        public IHttpActionResult add_Update_Delivery_Area([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            string username = Mt_AuthoriszationServiceProvider.getUserName(identity);
            try
            {
                int delivery_area_id = int.Parse(dictCustomer["delivery_area_id"]);
                string area_name = dictCustomer["area_name"];
                string city = dictCustomer["city"];
                string pin_code = dictCustomer["pin_code"];
                string add_by = identity.Name;
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string ret = objDAL.Add_Update_Delivery_Area_Info(delivery_area_id, area_name, city, pin_code, add_by);
                ReturnMessage msg = new ReturnMessage();
                if (ret != "success")
                {
                    throw new Exception();
                }
                msg.retMessage = ret;
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Reads only delivery_area_id and passes the authenticated name with it. Any DAL reply
        /// other than success becomes a 500 carrying the default exception message.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/deactivate_delivery_area")]
        public IHttpActionResult deactivate_Delivery_Area([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            string username = Mt_AuthoriszationServiceProvider.getUserName(identity);
            try
            {
                int delivery_area_id = int.Parse(dictCustomer["delivery_area_id"]);
                string add_by = identity.Name;
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string ret = objDAL.Deactivate_Delivery_Area_Info(delivery_area_id, add_by);
                ReturnMessage msg = new ReturnMessage();
                if (ret != "success")
                {
                    throw new Exception();
                }
                msg.retMessage = ret;
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Unlike GetAdminOrderList, this passes the resolved user name to the DAL along with ds_id
        /// and order_date. The summary DataSet comes back unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_menu_order_summary")]
        public IHttpActionResult GetAdminOrderSummaryInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                int ds_id = int.Parse(dictCustomer["ds_id"]);
                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminMenuOrderSummmary(ds_id, order_date, username);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Needs only ds_id and sends no date. Which day counts as today is decided entirely inside
        /// the DAL.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_today_menu_list")]
        public IHttpActionResult GetAdminTodayMenuList([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {

                int ds_id = int.Parse(dictCustomer["ds_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminTodayMenuList(ds_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Requires ds_id and order_date, parsed in the server culture. Returns the trending-menu
        /// DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_trending_menu_list")]
        public IHttpActionResult GetAdminTrendingMenuList([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {

                int ds_id = int.Parse(dictCustomer["ds_id"]);
                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdminTrendingMenuList(ds_id, order_date);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// The date key here is delivery_date rather than order_date. Both values are required, and
        /// the aggregate DataSet is returned unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_aggregate_sales_info")]
        public IHttpActionResult GetAdminAggregateSalesInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {

                int ds_id = int.Parse(dictCustomer["ds_id"]);
                DateTime delivery_date = DateTime.Parse(dictCustomer["delivery_date"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_Aggregate_Sales_Info(ds_id, delivery_date);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Also open to chef, customersupport, logistics and delivery roles. The DAL result is not
        /// returned raw: its first table is mapped into a KotOrderlist, and a DataSet with no
        /// tables produces an empty KotOrderlist. The dispatch, pending and delivered list actions
        /// below use the same mapping.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/get_admin_kot_orderlist")]
        public IHttpActionResult GetAdminKOTOrderList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);

                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_DSOT_Orderlist(username, ds_id, order_date);
                KotOrderlist kotorders;
                // A DataSet with a table but zero rows still goes through Get_KOT_Order_list. Only
                // a DataSet with no tables takes the empty-object branch.
                if (ds.Tables.Count > 0)
                {
                    kotorders = new KotOrderlist().Get_KOT_Order_list(ds.Tables[0]);
                }
                else
                    kotorders = new KotOrderlist();
                return Ok(kotorders);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Asks the DAL to mark one order dispatched and maps its reply to one of two fixed words.
        /// The exact reply updated gives dispatched, and any other reply, including null, gives
        /// all-dispatched. The client never sees the raw DAL text.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/update_kot_dispatch")]
        public IHttpActionResult Update_KOT_Dispacth([FromBody] Dictionary<string, string> dictCustomer)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                string username = identity.Name;
                int order_id = Int32.Parse(dictCustomer["order_id"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string retDispstatus = objDAL.Update_KOTDispatch(order_id, username);
                ReturnMessage returnMsg = new ReturnMessage();
                if (retDispstatus == "updated")
                {
                    returnMsg.retMessage = "dispatched";
                }
                else
                {
                    returnMsg.retMessage = "all-dispatched";
                }

                return Ok(returnMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Reads only ds_id. It passes the server's current local time as the date and a fixed 0 as
        /// the last argument, then maps the first table into a KotOrderlist like the KOT order
        /// list.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/get_admin_kot_order_dispatch_list")]
        public IHttpActionResult GetAdminKOTOrderDispatchList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_DSOT_Order_Dispatchlist(username, ds_id, DateTime.Now, 0);
                KotOrderlist kotorders;
                if (ds.Tables.Count > 0)
                {
                    kotorders = new KotOrderlist().Get_KOT_Order_list(ds.Tables[0]);
                }
                else
                    kotorders = new KotOrderlist();
                return Ok(kotorders);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }
        /// <summary>
        /// Passes the resolved user name and ds_id to the DAL. The delivery-person DataSet comes
        /// back unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/get_delivery_person_list")]
        public IHttpActionResult GetDeliveryPersonList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getDeliveryPersonlist(username, ds_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }
        /// <summary>
        /// ds_id and order_date are both required. The first result table becomes a KotOrderlist,
        /// and an empty KotOrderlist is sent when the DAL returns no tables.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/get_admin_pending_dispatch_list")]
        public IHttpActionResult GetAdminPendingDispatchList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);

                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);


                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_Pending_Dispatchlist(username, ds_id, order_date);
                KotOrderlist kotorders;
                if (ds.Tables.Count > 0)
                {
                    kotorders = new KotOrderlist().Get_KOT_Order_list(ds.Tables[0]);
                }
                else
                {
                    kotorders = new KotOrderlist();
                }
                return Ok(kotorders);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Passes the order id, the authenticated name and the delivery person id to the DAL, then
        /// returns the DAL's reply unchanged in retMessage. The client has to read whatever status
        /// text the DAL produces.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/update_dispatch_status")]
        public IHttpActionResult Update_Dispacth_Status([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                string username = identity.Name;
                int order_id = Int32.Parse(dictCustomer["order_id"]);
                int delivery_person_id = Int32.Parse(dictCustomer["delivery_person_id"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string retDispstatus = objDAL.Update_Dispatch_Status(order_id, username, delivery_person_id);
                ReturnMessage returnMsg = new ReturnMessage();
                returnMsg.retMessage = retDispstatus;

                return Ok(returnMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Takes a date range: order_date through to_date, both required and both parsed in the
        /// server culture. The result is mapped to a KotOrderlist the same way as the other
        /// dispatch lists.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/get_admin_pending_delivery_list")]
        public IHttpActionResult GetAdminPendingDeliveryList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);
                DateTime to_date = DateTime.Parse(dictCustomer["to_date"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_Pending_Deliverylist(username, ds_id, order_date, to_date);
                KotOrderlist kotorders;
                if (ds.Tables.Count > 0)
                {
                    kotorders = new KotOrderlist().Get_KOT_Order_list(ds.Tables[0]);
                }
                else
                {
                    kotorders = new KotOrderlist();
                }
                return Ok(kotorders);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Needs only order_id. The DAL's delivery reply is returned as-is in retMessage, with no
        /// mapping like the one in Update_KOT_Dispacth.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/update_delivery_status")]
        public IHttpActionResult Update_Delivery_Status([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                string username = identity.Name;
                int order_id = Int32.Parse(dictCustomer["order_id"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string retDeliverystatus = objDAL.Update_Delivery_Status(order_id, username);
                ReturnMessage returnMsg = new ReturnMessage();
                returnMsg.retMessage = retDeliverystatus;

                return Ok(returnMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Uses the same ds_id, order_date and to_date inputs as the pending-delivery list. It
        /// returns a KotOrderlist built from the first table, or an empty one when the DAL returns
        /// no tables.
        /// </summary>
        [Authorize(Roles = "sa,admin,chef,customersupport,logistics,delivery")]
        [HttpPost()]
        [Route("api/get_admin_delivered_list")]
        public IHttpActionResult GetAdminDeliveredList([FromBody] Dictionary<string, string> dictCustomer)
        {
            string username = Mt_AuthoriszationServiceProvider.getUserName((ClaimsIdentity)User.Identity);
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                DateTime order_date = DateTime.Parse(dictCustomer["order_date"]);
                DateTime to_date = DateTime.Parse(dictCustomer["to_date"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_Deliveredlist(username, ds_id, order_date, to_date);
                KotOrderlist kotorders;
                if (ds.Tables.Count > 0)
                {
                    kotorders = new KotOrderlist().Get_KOT_Order_list(ds.Tables[0]);
                }
                else
                {
                    kotorders = new KotOrderlist();
                }
                return Ok(kotorders);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }


        /// <summary>
        /// The ds_id value is passed to getKitcheninfoById, and its DataSet is returned unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_ds_info_by_id")]
        public IHttpActionResult GetDsInfoById([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                Int32 cur_ds_id = Int32.Parse(dictCustomer["ds_id"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getKitcheninfoById(cur_ds_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Parses eleven body values, sends them in one DAL call and returns the id the DAL reports
        /// as text. Any id of zero or below becomes a 500. Latitude and longitude stay as text,
        /// read from the keys adds_lat and adds_lang, and delivery_radius must be an integer.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_ds_info")]
        public IHttpActionResult add_Update_ds_Info([FromBody] Dictionary<string, string> dictKitchen)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 _kitchen_id = Int32.Parse(dictKitchen["ds_id"]);
                string _name = dictKitchen["name"];
                string _address = dictKitchen["address"];
                string _city = dictKitchen["city"];
                string _pin_code = dictKitchen["pin_code"];
                // Text without an offset is treated as server local time and shifted to UTC. On a
                // server at UTC+05:30, a start_time of 10:00 becomes 04:30 UTC. Text that carries
                // an offset or Z keeps the same instant. A bare time with no date takes today's
                // date.
                DateTime _start_time = DateTime.Parse(dictKitchen["start_time"]).ToUniversalTime();
                DateTime _end_time = DateTime.Parse(dictKitchen["end_time"]).ToUniversalTime();              
                string username = identity.Name;
                string add_lat = dictKitchen["adds_lat"];
                string add_long = dictKitchen["adds_lang"];
                Int32 del_rad = Int32.Parse(dictKitchen["delivery_radius"]);


                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                Int32 ret_dsid = objDAL.Add_Update_Admin_Kitchen_info(_kitchen_id, _name, _address, _city, _pin_code, _start_time, _end_time, username, add_lat, add_long, del_rad);
                ReturnMessage msg = new ReturnMessage();
                if (ret_dsid > 0)
                {
                    msg.retMessage = ret_dsid.ToString();
                }
                else
                {
                    throw new Exception();
                }

                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Saves an image path for the given ds_id, stamped with the authenticated name. A DAL
        /// result of 0 becomes a 500, and any other value goes back as text.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_ds_media_info")]
        public IHttpActionResult addUpdateDsMediaInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {

                int ds_id = int.Parse(dictCustomer["ds_id"]);
                string image_path = dictCustomer["image_path"];
                string update_by = identity.Name;

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                int ret = objDAL.Add_Admin_DS_Media_Info(ds_id, image_path, update_by);
                ReturnMessage msg = new ReturnMessage();
                if (ret == 0)
                {
                    throw new Exception();
                }
                msg.retMessage = ret.ToString();
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Requires ds_id and returns that id's tax and charges DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_ds_tax_charges")]
        public IHttpActionResult GetAdminDsTaxCharges([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_DsTaxChargesList(ds_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// activity_center_id is the institution id passed to the DAL, and kitchen_id links the
        /// institution to a kitchen. All eight text and number keys are required. The DAL call
        /// takes state before pin_code, even though they are read in the other order. A positive
        /// returned id is sent back as text, and anything else becomes a 500.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_institution_info")]
        public IHttpActionResult add_Update_Institution_Info([FromBody] Dictionary<string, string> dictInsti)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 _instituteId = Int32.Parse(dictInsti["activity_center_id"]);
                string _name = dictInsti["name"];
                string _address = dictInsti["address"];
                string _city = dictInsti["city"];
                string _pin_code = dictInsti["pin_code"];
                string _state = dictInsti["state"];
                string _contact_no = dictInsti["contact_no"];
                string _shortname = dictInsti["short_name"];
                Int32 _kitchenid = Int32.Parse(dictInsti["kitchen_id"]);
                string username = identity.Name;
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                Int32 ret_instituteId = objDAL.Add_Update_Institution_info(_instituteId, _name, _address, _city, _state, _pin_code, _contact_no, _shortname, username, _kitchenid);
                ReturnMessage msg = new ReturnMessage();
                if (ret_instituteId > 0)
                {
                    msg.retMessage = ret_instituteId.ToString();
                }
                else
                {
                    throw new Exception();
                }

                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// A GET action that reads no input and returns the tax master DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpGet()]
        [Route("api/get_tax_master_info")]
        public IHttpActionResult GetTaxMasterInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_TaxMasterInfo();
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// tax_id must fit in Int16, and tax_val is parsed with double.Parse in the server culture.
        /// A DAL result of 0 becomes a 500. On success the reply is the fixed text "updated
        /// successfully", not an id.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_ds_tax_info")]
        public IHttpActionResult addUpdateDsTaxInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int tax_mapping_id = int.Parse(dictCustomer["tax_mapping_id"]);
                int ds_id = int.Parse(dictCustomer["ds_id"]);
                Int16 tax_id = Int16.Parse(dictCustomer["tax_id"]);
                string tax_unit = dictCustomer["tax_unit"];
                double tax_val = double.Parse(dictCustomer["tax_val"]);
                string username = identity.Name;
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                int ret = objDAL.Add_Admin_ds_Tax_Info(tax_mapping_id, ds_id, tax_id, tax_unit, tax_val, username);
                ReturnMessage msg = new ReturnMessage();
                if (ret == 0)
                {
                    throw new Exception();
                }
                msg.retMessage = "updated successfully";
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Requires ds_id and returns that id's time-slot DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_ds_slots")]
        public IHttpActionResult GetAdminDsSlots([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_DsSlots(ds_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// kwt_id picks the slot row to write, and start_time and end_time are converted to UTC as
        /// in add_Update_ds_Info. A positive id from the DAL is returned as text, and anything else
        /// becomes a 500.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_ds_slot_info")]
        public IHttpActionResult add_Update_ds_Slot_Info([FromBody] Dictionary<string, string> dictKitchen)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 ds_id = Int32.Parse(dictKitchen["ds_id"]);
                Int32 kwt_id = Int32.Parse(dictKitchen["kwt_id"]);

                DateTime _start_time = DateTime.Parse(dictKitchen["start_time"]).ToUniversalTime();
                DateTime _end_time = DateTime.Parse(dictKitchen["end_time"]).ToUniversalTime();

                string username = identity.Name;

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                Int32 ret_dswtid = objDAL.Add_Update_Admin_ds_Slot_info(ds_id, kwt_id, _start_time, _end_time, username);
                ReturnMessage msg = new ReturnMessage();
                if (ret_dswtid > 0)
                {
                    msg.retMessage = ret_dswtid.ToString();
                }
                else
                {
                    throw new Exception();
                }
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Requires ds_id and returns that id's holiday DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_ds_holiday_info")]
        public IHttpActionResult GetAdminDsHolidayInfo([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 ds_id = Int32.Parse(dictCustomer["ds_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_Ds_HolidayInfo(ds_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// The holiday range is read from start_dt and to_dt and converted to UTC. ds_holiday_id,
        /// ds_id and holiday_reason are all required. A positive id from the DAL is returned, and
        /// anything else becomes a 500.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/add_update_ds_holiday_info")]
        public IHttpActionResult add_Update_Ds_Holiday_Info([FromBody] Dictionary<string, string> dictKitchen)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 ds_holiday_id = Int32.Parse(dictKitchen["ds_holiday_id"]);
                Int32 ds_id = Int32.Parse(dictKitchen["ds_id"]);

                DateTime _start_time = DateTime.Parse(dictKitchen["start_dt"]).ToUniversalTime();
                DateTime _end_time = DateTime.Parse(dictKitchen["to_dt"]).ToUniversalTime();

               

                string _holidayReason = dictKitchen["holiday_reason"];
                string username = identity.Name;

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                Int32 ret_dsHolidayId = objDAL.Add_Update_Admin_Ds_Holiday_info(ds_holiday_id, ds_id, _holidayReason, _start_time, _end_time, username);
                ReturnMessage msg = new ReturnMessage();
                if (ret_dsHolidayId > 0)
                {
                    msg.retMessage = ret_dsHolidayId.ToString();
                }
                else
                {
                    throw new Exception();
                }
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_menu_availdays")]
        public IHttpActionResult GetAdminKitchenMenuAvailDays([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 mdsi_id = Int32.Parse(dictCustomer["mdsi_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string availdays = objDAL.getAdmin_DsMenuAvailDays(mdsi_id);

                // An ExpandoObject with a single avail_days property serializes as a JSON object
                // with that one field. An empty string from the DAL gives an empty-string value.
                dynamic ret_data = new System.Dynamic.ExpandoObject();
                if (availdays != String.Empty)
                {
                    ret_data.avail_days = (availdays);
                }
                else
                    ret_data.avail_days = (string.Empty);

                return Ok(ret_data);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// avail_days is passed to the DAL exactly as sent. Any non-empty DAL reply counts as
        /// success and returns a fixed message, while a null or empty reply becomes a 500.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/update_menu_availdays")]
        public IHttpActionResult UpdateMenuAvailDays([FromBody] Dictionary<string, string> dictCustomer)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 mdsi_id = Int32.Parse(dictCustomer["mdsi_id"]);


                string avail_days = dictCustomer["avail_days"];
                string update_by = identity.Name;

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                string ret = objDAL.updateMenuAvailDays(mdsi_id, avail_days, update_by);
                ReturnMessage msg = new ReturnMessage();
                if (!String.IsNullOrEmpty(ret))
                {
                    msg.retMessage = "updated successfully";
                }
                else
                {
                    throw new Exception();
                }
                return Ok(msg);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Requires mdsi_id and returns the slot DataSet for that mapping unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost()]
        [Route("api/get_admin_menu_slots")]
        public IHttpActionResult GetAdminKitchenMenuSlots([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 mdsi_id = Int32.Parse(dictCustomer["mdsi_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_DsMenuSlots(mdsi_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Creates or updates a customer on staff request. The name goes into first_name with an
        /// empty last name, email is optional, the mobile number also fills updated_by, role_id is
        /// 2 and the password is empty. Only WebException is caught here. Key, parse and DAL
        /// exceptions, and the Conflict response thrown below, leave the action and are handled by
        /// the Web API pipeline, not turned into this method's ErrorMessage body.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_add_update_customer_info")]
        public IHttpActionResult Admin_Add_UpdateCustomer_Info([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                MT_CustomerInfo_ResponseMsg retMsg = null;
                MT_CustomerInfo customer = new RalvoRa.Models.MT_CustomerInfo();
                customer.first_name = dictCustomer["customer_name"];
                customer.last_name = String.Empty;
                if (dictCustomer.ContainsKey("email"))
                {
                    customer.email_1 = dictCustomer["email"];
                }
                else
                {
                    customer.email_1 = String.Empty;
                }
                customer.phone_1 = dictCustomer["mobile_no"];
                customer.status = true;
                customer.created_on = DateTime.Now;
                customer.updated_by = dictCustomer["mobile_no"];
                customer.role_id = 2;
                customer.pwd = String.Empty;
                string eretUsername = String.Empty;
                string eupdBy = String.Empty;
                string enewPassword = String.Empty;
                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                string[] cret_ret_msg = objDAL.Admin_Add_UpdateCustomer(customer, eretUsername, enewPassword, eupdBy);
                // The DAL reply is read as at least three strings. When the first three all differ
                // from "0", the customer already exists and a 409 Conflict with a JSON
                // ErrorMessage body is thrown. Otherwise element 0 is parsed as the customer id.
                // For example, {"15","0","0"} returns customer_id 15, {"15","3","7"} gives a 409,
                // and an empty array returns 200 with a null body.
                if (cret_ret_msg.Length > 0)
                {
                    if (cret_ret_msg[0] != "0" && cret_ret_msg[1] != "0" && cret_ret_msg[2] != "0")
                    {
                        ErrorMessage retError = new ErrorMessage();
                        retError.error = "Duplicate userid";
                        retError.error_description = "User Id already exists";
                        var resp = Newtonsoft.Json.JsonConvert.SerializeObject(retError);
                        throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Conflict)
                        {
                            Content = new StringContent(resp)
                        });
                    }
                    else
                    {
                        retMsg = new MT_CustomerInfo_ResponseMsg();
                        retMsg.customer_id = int.Parse(cret_ret_msg[0]);
                        retMsg.name = customer.first_name;
                    }
                }
                return Ok(retMsg);
            }
            catch (System.Net.WebException ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Adds an address for a customer after a pin-code check. State and country are fixed in
        /// code, and latitude, longitude and landmark are optional and stay unset when absent. The
        /// address is marked deliver_here and stamped with the staff user's name, and the DataTable
        /// from the DAL is returned.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_add_update_address_info")]
        public IHttpActionResult Admin_Customer_Address_Info_Add([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                CustomerAddressInfo addInfo = new CustomerAddressInfo();
                addInfo.customer_id = int.Parse(dictCustomer["customer_id"]);
                addInfo.address_tag_name = dictCustomer["address_tag_name"];
                addInfo.address_line_1 = dictCustomer["address_line_1"];
                addInfo.address_line_2 = dictCustomer["address_line_2"];
                addInfo.city = dictCustomer["city"];
                addInfo.pin_code = dictCustomer["pin_code"];
                addInfo.state = "Karnataka";
                addInfo.country = "India";
                if (dictCustomer.ContainsKey("adds_lattitude"))
                {
                    addInfo.adds_latt = dictCustomer["adds_lattitude"];
                }
                if (dictCustomer.ContainsKey("adds_longitude"))
                {
                    addInfo.adds_long = dictCustomer["adds_longitude"];
                }
                if (dictCustomer.ContainsKey("landmark"))
                {
                    addInfo.landmark = dictCustomer["landmark"];
                }
                addInfo.deliver_here = true;
                addInfo.updated_by = identity.Name;
                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();

                // Any non-empty reply from the pin-code check stops the save before the address is
                // written.
                string retPincode = objDAL.verifyPincode_deliverable(addInfo.pin_code);
                if (retPincode != string.Empty)
                {
                    throw new Exception("not_deliverable");
                }
                DataTable ret_dt = objDAL.Customer_addres_info_add_update(addInfo);
                return Ok(ret_dt);
            }
            catch (Exception ex)
            {
                ErrorMessage msg;
                // The not_deliverable marker is matched as a substring of the message. It becomes
                // a 403 with a JSON body by throwing HttpResponseException from inside the catch,
                // which leaves the action. Every other exception becomes the usual 500.
                if (ex.Message.Contains("not_deliverable"))
                {
                    ErrorMessage retError = new ErrorMessage();
                    retError.error = "Not Deliverable";
                    retError.error_description = "Currently not delivering to current address";
                    var resp = Newtonsoft.Json.JsonConvert.SerializeObject(retError);
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                    {
                        Content = new StringContent(resp)
                    });
                }
                msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Both filters are optional and default to empty strings. This action uses
        /// MT_AdminInfo_DAL, unlike the menu actions around it.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/get_customers_list")]
        public IHttpActionResult GetCustomerList([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                string username = string.Empty;
                string phone_no = String.Empty;
                if (dictCustomer.ContainsKey("user_name"))
                {
                    username = dictCustomer["user_name"];
                }
                if (dictCustomer.ContainsKey("phone_no"))
                {
                    phone_no = dictCustomer["phone_no"];
                }
                MT_AdminInfo_DAL objDAL = new RalvoRa.DAO.MT_AdminInfo_DAL();
                DataSet ds = objDAL.getCustomerLIst(username, phone_no);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Requires customer_id and returns that customer's orders DataSet unchanged.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/get_orders_by_customer_id")]
        public IHttpActionResult GetOrdersByCustomerId([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                Int32 customer_id = Int32.Parse(dictCustomer["customer_id"]);
                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_orders_by_customerid(customer_id);
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// The id is wrapped in a CustomerAddressInfo because the DAL method takes that type. The
        /// address DataTable is returned as-is.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/get_address_by_customer_id")]
        public IHttpActionResult Customer_address_list_by_id([FromBody] Dictionary<string, string> dictCustomer)
        {

            try
            {
                Int32 customer_id = Int32.Parse(dictCustomer["customer_id"]);
                CustomerAddressInfo addInfo = new CustomerAddressInfo();
                addInfo.customer_id = customer_id;
                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                DataTable ret_dt = objDAL.Get_customer_addres_info_list(addInfo);
                return Ok(ret_dt);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Builds the menu list for a customer chosen by staff. ds_id defaults to 1 when absent,
        /// the customer hash is empty, the third DAL argument is 0, and isAdmin is passed as false.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/get_admin_menu_list")]
        public IHttpActionResult Admin_Menu_list([FromBody] Dictionary<string, string> dictCustomer)
        {
            MenuListInfo returnMLI = null;
            try
            {
                bool isAdmin = false;
                Int32 cust_id = 0;
                cust_id = Int32.Parse(dictCustomer["customer_id"]);

                string exCustomerhash = String.Empty;
                string pincode = String.Empty;
                if (dictCustomer.ContainsKey("pin_code"))
                {
                    pincode = dictCustomer["pin_code"];
                }

                int ds_id = 1;
                if (dictCustomer.ContainsKey("ds_id"))
                {
                    ds_id = Int32.Parse(dictCustomer["ds_id"]);
                }
                MT_MenuInfoDAL objDal = new MT_MenuInfoDAL();
                DataSet retDS = objDal.GetMenuList_v2(cust_id, exCustomerhash, 0, ds_id);
                // The response depends on the shape of the DataSet. A null DataSet gives an empty
                // MenuListInfo. Rows in the first table are mapped using tables 0, 1 and 2, so the
                // DAL must return at least three tables in that case. An empty first table also
                // gives an empty MenuListInfo, while a non-null DataSet with no tables leaves
                // returnMLI null and the body null.
                if (retDS != null)
                {
                    if (retDS.Tables.Count > 0)
                    {
                        if (retDS.Tables[0].Rows.Count > 0)
                        {
                            returnMLI = new MenuListInfo().GetMenuListObject_v2(retDS.Tables[0], retDS.Tables[1], retDS.Tables[2], isAdmin);
                        }
                        else
                        {
                            returnMLI = new MenuListInfo();
                        }
                    }
                }
                else
                {
                    returnMLI = new MenuListInfo();
                }
                return Ok(returnMLI);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Adds one unit of menu_summary_id to a customer's cart on staff request. Quantity is
        /// fixed at 1 and the remove flag is false. Because Authorize admits only authenticated
        /// callers, customer_id is always read and is required. A cart_detail_id that is absent or
        /// not numeric becomes 0.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_add_update_cart")]
        public IHttpActionResult Admin_Add_update_cart([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;

            CartMenuListInfo retCL = null;
            DataSet queryResult = null;


            try
            {
                int retCid = 0;
                Int32 retCartDId = 0;
                string retUserName = string.Empty;

                if (identity.IsAuthenticated)
                {
                    retCid = Int32.Parse(dictCustomer["customer_id"]);
                    retUserName = identity.Name;
                }
                else
                {
                    retUserName = string.Empty;
                }

                if (dictCustomer.ContainsKey("cart_detail_id"))
                {
                    if (!Int32.TryParse(dictCustomer["cart_detail_id"], out retCartDId))
                    {
                        retCartDId = 0;
                    }
                }

                string retCustomer_hash_id = String.Empty;

                Int32 retMenu_summary_id = Int32.Parse(dictCustomer["menu_summary_id"]);
                Int32 retMenu_Quantity = 1;
                bool retisRemove = false;

                if (retisRemove && retCartDId == 0)
                {
                    throw new Exception("input param cart_details_id can't be empty");
                }

                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                queryResult = objDAL.Add_update_cart(retCid, retCustomer_hash_id, retMenu_summary_id, retCartDId, retMenu_Quantity, retisRemove, retUserName);

                // The response depends on the shape of the result. Exactly one table returns 400
                // with UnauthorizedError. Two or more tables with rows in the first build the cart
                // from tables 0 to 4, so five tables are needed then. Any other shape returns 200
                // with a null body.
                if (queryResult != null && queryResult.Tables.Count > 0)
                {
                    if (queryResult.Tables.Count > 1)
                    {
                        if (queryResult.Tables[0].Rows.Count > 0)
                        {
                            retCL = new CartMenuListInfo().GetCartMenuListObject(queryResult.Tables[0], queryResult.Tables[1], queryResult.Tables[2], queryResult.Tables[3], queryResult.Tables[4]);

                        }
                    }
                    else
                    {
                        ErrorMessage respError = new ErrorMessage();
                        respError.error = "UnauthorizedError";
                        respError.error_description = "Error";
                        return Content(HttpStatusCode.BadRequest, respError);
                    }
                }
                return Ok(retCL);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Loads the cart for customer_id with an empty hash. When the first table has rows, tables
        /// 0 to 4 are mapped into a CartMenuListInfo. Otherwise the empty object created before the
        /// try block is returned.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/get_admin_cart_info_list")]
        public IHttpActionResult Get_admin_cart_info_list([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            CartMenuListInfo returnMLI = new CartMenuListInfo();

            try
            {
                Int32 cust_id = 0;

                if (identity.IsAuthenticated)
                {
                    cust_id = Int32.Parse(dictCustomer["customer_id"]);
                }


                string exCustomerhash_id = String.Empty;

                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                DataSet retDS = objDAL.GetCartInfoList(cust_id, exCustomerhash_id);

                if (retDS != null && retDS.Tables.Count > 0 && retDS.Tables[0].Rows.Count > 0)
                {
                    returnMLI = new CartMenuListInfo().GetCartMenuListObject(retDS.Tables[0], retDS.Tables[1], retDS.Tables[2], retDS.Tables[3], retDS.Tables[4]);
                }

                return Ok(returnMLI);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_remove_cart_menu")]
        public IHttpActionResult Admin_remove_cart_menu([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;

            CartMenuListInfo retCL = null;
            DataSet queryResult = null;

            try
            {
                int retCid = 0;
                Int32 retCartDId = 0;
                string retUserName = string.Empty;

                if (identity.IsAuthenticated)
                {
                    retCid = Int32.Parse(dictCustomer["customer_id"]);
                    retUserName = identity.Name;
                }
                else
                {
                    retUserName = string.Empty;
                }

                // The cart_detail_id key is required here. A comma-separated value such as "12,15"
                // means several customised lines and is rejected with a 403 before any DAL call.
                if (!String.IsNullOrEmpty(dictCustomer["cart_detail_id"]) && dictCustomer["cart_detail_id"].Split(',').Length > 1)
                {
                    ErrorMessage retError = new ErrorMessage();
                    retError.error = "InputError";
                    retError.error_description = "This item has multiple customization added. Remove the correct item from the cart section.";
                    return Content(HttpStatusCode.Forbidden, retError);
                }

                // A single id that is not numeric falls back to 0. The same Add_update_cart call
                // then runs with the remove flag set to true.
                if (!Int32.TryParse(dictCustomer["cart_detail_id"], out retCartDId))
                {
                    retCartDId = 0;
                }


                string retCustomer_hash_id = String.Empty;

                Int32 retMenu_summary_id = Int32.Parse(dictCustomer["menu_summary_id"]);
                Int32 retMenu_Quantity = 1;
                bool retisRemove = true;

                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                queryResult = objDAL.Add_update_cart(retCid, retCustomer_hash_id, retMenu_summary_id, retCartDId, retMenu_Quantity, retisRemove, retUserName);

                // The response depends on the shape of the result. A null DataSet or an empty
                // first table gives an empty CartMenuListInfo, and rows give the mapped cart from
                // five tables. A DataSet with no tables returns 200 with a null body.
                if (queryResult != null)
                {
                    if (queryResult.Tables.Count > 0)
                    {
                        if (queryResult.Tables[0].Rows.Count > 0)
                        {
                            retCL = new CartMenuListInfo().GetCartMenuListObject(queryResult.Tables[0], queryResult.Tables[1], queryResult.Tables[2], queryResult.Tables[3], queryResult.Tables[4]);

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
                return Ok(retCL);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Sets the delivery date and slot on a customer's cart. slot_id defaults to 1, and
        /// delivery_date defaults to the same local time one day later. Exceptions whose message
        /// contains "Sorry" become a 403 DeliveryNotAvailable that passes the message through
        /// verbatim, and all others become the usual 500.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_update_order_date_slot")]
        public IHttpActionResult AdminUpdateOrderDateSlot([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;

            CartMenuListInfo retCL = new CartMenuListInfo();
            try
            {
                int retCid = Int32.Parse(dictCustomer["customer_id"]);
                string retUserName = identity.Name;

                int retTimeSlotId = 1;
                if (dictCustomer.ContainsKey("slot_id"))
                {
                    retTimeSlotId = Int32.Parse(dictCustomer["slot_id"]);
                }

                DateTime retDeliveryDt = DateTime.Now.AddDays(1);
                if (dictCustomer.ContainsKey("delivery_date"))
                {
                    retDeliveryDt = DateTime.Parse(dictCustomer["delivery_date"]);
                }

                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                DataSet queryResult = objDAL.update_order_date_slot_info(retCid, retDeliveryDt, retTimeSlotId);
                if (queryResult != null && queryResult.Tables.Count > 0 && queryResult.Tables[0].Rows.Count > 0)
                {
                    retCL = new CartMenuListInfo().GetCartMenuListObject(queryResult.Tables[0], queryResult.Tables[1], queryResult.Tables[2], queryResult.Tables[3], queryResult.Tables[4]);
                }

                return Ok(retCL);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                if (ex.Message.Contains("Sorry"))
                {
                    msg = new ErrorMessage();
                    msg.error = "DeliveryNotAvailable";
                    msg.error_description = ex.Message;
                    return Content(HttpStatusCode.Forbidden, msg);
                }
                msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// order_type is set to "delivery" in code, so the type id is 1 and address_info_id is
        /// required. The request cannot choose another order type. The result and the "Sorry"
        /// handling match AdminUpdateOrderDateSlot.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_update_order_delivery")]
        public IHttpActionResult AdminUpdateOrderDelivery([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;

            CartMenuListInfo retCL = new CartMenuListInfo();
            try
            {
                int retCid = Int32.Parse(dictCustomer["customer_id"]);
                string retUserName = identity.Name;

                string order_type = "delivery";
                int retOrderTypeId = 0;
                int retAddressInfoId = 0;

                if (order_type == "delivery")
                {
                    retOrderTypeId = 1;
                    retAddressInfoId = Int32.Parse(dictCustomer["address_info_id"]);
                }
                else if (order_type == "pickup")
                {
                    retOrderTypeId = 3;
                    DateTime pickup_time = DateTime.Parse(dictCustomer["pickup_time"]);
                    retAddressInfoId = 0;
                }

                MT_Customerinfo_DAL objDAL = new MT_Customerinfo_DAL();
                DataSet queryResult = objDAL.update_order_type_info(retCid, retOrderTypeId, retAddressInfoId);
                if (queryResult != null && queryResult.Tables.Count > 0 && queryResult.Tables[0].Rows.Count > 0)
                {
                    retCL = new CartMenuListInfo().GetCartMenuListObject(queryResult.Tables[0], queryResult.Tables[1], queryResult.Tables[2], queryResult.Tables[3], queryResult.Tables[4]);
                }

                return Ok(retCL);
            }
            catch (Exception ex)
            {

                ErrorMessage msg = new ErrorMessage();
                if (ex.Message.Contains("Sorry"))
                {
                    msg = new ErrorMessage();
                    msg.error = "DeliveryNotAvailable";
                    msg.error_description = ex.Message;
                    return Content(HttpStatusCode.Forbidden, msg);
                }
                msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Turns a customer's cart into an order with payment. A non-empty payment_id makes the
        /// action fetch that Razorpay payment, capture it if it is authorized, and record the order
        /// with the gateway's method, time and amount. A missing, empty or null payment_id records
        /// a COD order instead, using to_pay_amount. Comments are stored only after Update_order
        /// reports a positive customer_order_id, and the response is the dynamic object
        /// Update_order returns.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport")]
        [HttpPost()]
        [Route("api/admin_update_payment_capture")]
        public IHttpActionResult Admin_update_payment_capture([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int retCId = int.Parse(dictCustomer["customer_id"]);
                string retUserName = identity.Name;

                // The amount is multiplied by 100 here and divided by 100 on the COD path, so
                // 249.5 becomes 24950 and is recorded as 249.5. The comments key is required even
                // when it is empty.
                double retTotalPaymentAmt = double.Parse(dictCustomer["to_pay_amount"]) * 100;
                string retPayment_id = string.Empty;
                string remarks = dictCustomer["comments"];
                dynamic retOrderData = new System.Dynamic.ExpandoObject();
                int cart_id = 0;
                if (dictCustomer.ContainsKey("cart_id"))
                {
                    cart_id = Int32.Parse(dictCustomer["cart_id"]);
                }
                MT_Customerinfo_DAL objDAL;


                Int32 order_id = 0;
                if (dictCustomer.ContainsKey("payment_id"))
                {
                    // A null value passes the first comparison but fails the second, so it also
                    // takes the COD branch below.
                    if (dictCustomer["payment_id"] != string.Empty && dictCustomer["payment_id"] != null)
                    {
                        retPayment_id = dictCustomer["payment_id"];
                        RazorpayClient razorpay = new RazorpayClient(SysConstants.raz_key, SysConstants.raz_sec);
                        Payment retPayment = razorpay.Payment.Fetch(retPayment_id);
                        string status = retPayment["status"];
                        // Razorpay reports amounts in the currency's smallest unit, which is why
                        // the amount is divided by 100 when it is recorded.
                        double amount = retPayment["amount"];
                        string method = retPayment["method"];

                        // On the paid path the order id comes from the cart_id note stored on the
                        // payment, not from the request's cart_id.
                        order_id = int.Parse(retPayment["notes"]["cart_id"]);
                        bool isSuccess = true;
                        // created_at is Unix seconds, so adding it to the epoch gives the UTC
                        // moment; for example, 86400 is one day after the epoch. The value has
                        // unspecified kind, and the later ToLocalTime treats it as UTC.
                        DateTime txCreated = new DateTime(1970, 1, 1);// giving the first date for the c# datetime
                        txCreated = txCreated.AddSeconds(retPayment["created_at"]);// adding all seconds which we are getting from the razorpay
                        // Only a payment in the authorized state is captured. Any other status
                        // text is thrown as the exception message and appears in the 500
                        // description.
                        if (status == "authorized") // it will execute only when status is authorized from the razor pay
                        {
                            var options = new Dictionary<string, object>(); // creating a alist containing key value pair
                            // The capture amount is the full fetched amount, so the whole
                            // authorization is captured.
                            options.Add("amount", amount);// add amount in list which then will passed into capture
                            retPayment.Capture(options);// method to capture
                            if (isSuccess)
                            {
                                objDAL = new MT_Customerinfo_DAL();
                                // The amount goes to the DAL in main units, so 24950 is recorded
                                // as 249.5, together with the payment method and the local-time
                                // creation moment.
                                retOrderData = objDAL.Update_order(retCId, order_id, retUserName, retPayment_id, method, txCreated.ToLocalTime(), amount / 100, isSuccess);
                                if (retOrderData.customer_order_id > 0)
                                {
                                    objDAL.updateOrderComments(retOrderData.customer_order_id, remarks);
                                }

                            }
                            else
                            {
                                retOrderData.retMessage = "success";
                                retOrderData.retValue = 0;
                            }
                        }
                        else
                        {
                            throw new Exception(status);
                        }

                    }
                    else
                    {
                        objDAL = new MT_Customerinfo_DAL();
                        // The COD path uses the request's cart_id, which is 0 when absent, with
                        // payment method COD and the current local time.
                        retOrderData = objDAL.Update_order(retCId, cart_id, retUserName, retPayment_id, "COD", DateTime.Now, retTotalPaymentAmt / 100, true);
                        if (retOrderData.customer_order_id > 0)
                        {
                            objDAL.updateOrderComments(retOrderData.customer_order_id, remarks);
                        }
                    }
                }
                else
                {
                    objDAL = new MT_Customerinfo_DAL();
                    retOrderData = objDAL.Update_order(retCId, cart_id, retUserName, retPayment_id, "COD", DateTime.Now, retTotalPaymentAmt / 100, true);
                    if (retOrderData.customer_order_id > 0)
                    {
                        objDAL.updateOrderComments(retOrderData.customer_order_id, remarks);
                    }
                }
                return Ok(retOrderData);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }
        /// <summary>
        /// Loads the order detail and creates a payment link from the first row's mobile_no,
        /// customer_name and to_pay. It then stores the new link id against the order. The reply is
        /// the DAL's text, or an empty string when there is no row or link creation failed.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport,logistics,delivery,sales")]
        [HttpPost()]
        [Route("api/create_payment_link")]
        public IHttpActionResult CreatePaymentlink([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                int order_id = Int32.Parse(dictCustomer["order_id"]);

                MT_AdminMenu_DAL objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                DataSet ds = objDAL.getAdmin_Order_Detail(order_id);
                string paylink_response = string.Empty;
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // to_pay is read as text and parsed as float in the server culture. A
                            // row missing any of the three columns throws into the 500 path.
                            paylink_response = create_send_paymentlink(ds.Tables[0].Rows[0]["mobile_no"].ToString(), ds.Tables[0].Rows[0]["customer_name"].ToString(), float.Parse(ds.Tables[0].Rows[0]["to_pay"].ToString()), order_id);
                        }
                    }
                }
                string ret = string.Empty;
                if (paylink_response != string.Empty)
                {
                    // The gateway reply is parsed dynamically, and its top-level id is the payment
                    // link id stored in the next step.
                    var resp = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(paylink_response);
                    string paymentlinkId = resp["id"];

                    objDAL = new RalvoRa.DAO.MT_AdminMenu_DAL();
                    ret = objDAL.Update_Payment_link_Info(order_id, paymentlinkId, string.Empty);
                }
                return Ok(ret);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Computes the link expiry as the current local time plus 12 hours (43,200 seconds),
        /// expressed as seconds since the Unix epoch. The cast to Int32 drops any fractional
        /// second.
        /// </summary>
        private int getUnixTimeStamp()
        {
            DateTime dt = DateTime.Now;
            dt = dt.AddHours(12);
            return (Int32)(dt.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// Receives the payment-link result fields. All five keys must be present because each is
        /// read by indexer. The payment is fetched again from Razorpay, so the method, amount and
        /// creation time come from the gateway rather than the request. The link id and payment id
        /// let the DAL find the order, and amount / 100 converts from the smallest currency unit.
        /// </summary>
        [HttpPost()]
        [Route("api/update_plink_order")]
        public IHttpActionResult Update_Plink_Order([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                //payment_id,plink_id,plink_ref_id
                string retPaymentId = dictCustomer["razorpay_payment_id"];
                string retPlinkId = dictCustomer["razorpay_payment_link_id"];
                string retPlinkStatus = dictCustomer["razorpay_payment_link_status"];
                string retPlinkRefId = dictCustomer["razorpay_payment_link_reference_id"];
                string retSignature = dictCustomer["razorpay_signature"];

                RazorpayClient razorpay = new RazorpayClient(SysConstants.raz_key, SysConstants.raz_sec);
                Payment retPayment = razorpay.Payment.Fetch(retPaymentId);
                string status = retPayment["status"];
                double amount = retPayment["amount"];
                string method = retPayment["method"];
                DateTime txCreated = new DateTime(1970, 1, 1);// giving the first date for the c# datetime
                // Unlike the capture path, this creation time goes to the DAL as the UTC clock
                // value, with no ToLocalTime.
                txCreated = txCreated.AddSeconds(retPayment["created_at"]);// adding all seconds which we are getting from the razorpay

                MT_AdminMenu_DAL objDal = new MT_AdminMenu_DAL();
                string ret = objDal.Update_Plink_Order(retPlinkId, retPaymentId, method, txCreated, amount / 100);

                return Ok(ret);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }

        /// <summary>
        /// Cancels the payment link named by plink_id through cancel_paymentlink. The reply is the
        /// gateway's raw response text, or an empty string when the gateway returned an error.
        /// </summary>
        [HttpPost()]
        [Route("api/cancel_payment_link")]
        public IHttpActionResult CancelPaymentlink([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                string plink_id = dictCustomer["plink_id"];
                string paylink_response = cancel_paymentlink(plink_id);

                return Ok(paylink_response);
            }
            catch (Exception ex)
            {
                ErrorMessage msg = new ErrorMessage();
                msg.error = "InternalServerError";
                msg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, msg);
            }
        }




        /// <summary>
        /// Builds the payment-link request body as an anonymous object and serializes it with
        /// JavaScriptSerializer. It POSTs the body with Basic authentication and returns the
        /// response text. On a WebException it writes the status and body to the console and
        /// returns an empty string, which CreatePaymentlink treats as no link created.
        /// </summary>
        public string create_send_paymentlink(string mobile_no, string customer_name, float amount, int order_id)
        {
            string key = SysConstants.raz_key;
            string sec = SysConstants.raz_sec;
            try
            {

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("https://api.razorpay.com/v1/payment_links/");

                UTF8Encoding encoding = new UTF8Encoding();
                // amount * 100 converts to the smallest currency unit, so 249.5 becomes 24950. The
                // reference is O_ID_ followed by the order id, for example O_ID_42. The contact
                // gets a +91 prefix, SMS notification and reminders are on, and note key1 repeats
                // the order id.
                var obj1 = new
                {
                    amount = amount * 100,
                    currency = "INR",
                    expire_by = getUnixTimeStamp(),
                    reference_id = "O_ID_" + order_id.ToString(),
                    description = "Payment for Pelvorix",
                    customer = new
                    {
                        name = customer_name,
                        contact = "+91" + mobile_no
                    },
                    notify = new
                    {
                        sms = true
                    },
                    reminder_enable = true,
                    notes = new
                    {
                        key1 = order_id.ToString()
                    },
                    callback_url = SysConstants.raz_callback_url,
                    callback_method = "get"
                };

                var js = new System.Web.Script.Serialization.JavaScriptSerializer();
                string jss = js.Serialize(obj1);
                byte[] arrBytes = encoding.GetBytes(jss);
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                // Basic authentication value: the text key:secret encoded as ASCII, converted to
                // Base64, and prefixed with Basic and a space.
                string username = string.Format("{0}:{1}", key, sec);
                var proxy = System.Convert.ToBase64String(
                System.Text.Encoding.ASCII.GetBytes(username));
                var token = string.Format("{0} {1}", "Basic",proxy);
                httpWebRequest.Headers[HttpRequestHeader.Authorization] = token;

                // ContentLength has to be set before GetRequestStream. Closing the stream after
                // the full write finishes the request body before GetResponse is called.
                httpWebRequest.ContentLength = arrBytes.Length;
                var strmOut = httpWebRequest.GetRequestStream();

                strmOut.Write(arrBytes, 0, arrBytes.Length);
                strmOut.Close();

                // GetResponse throws WebException for error status codes, so gateway rejections
                // arrive in the catch block rather than here.
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                httpResponse.ToString();

                var httpStreamReader = new StreamReader(httpResponse.GetResponseStream());

                string sb = "";
                string line = null;

                // Lines are joined without separators. For JSON this is harmless, because line
                // breaks outside string values are only whitespace.
                while ((line = httpStreamReader.ReadLine()) != null)
                {
                    sb += line;
                }


                return sb;
            }
            catch (WebException wex)
            {
                // wex.Response holds the gateway's error reply. Its status and body are written
                // only to the console, and the caller just sees an empty string.
                using (WebResponse webResponse = wex.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)webResponse;
                    Console.WriteLine("Error code: {0}", httpResponse.StatusCode);
                    using (Stream data = webResponse.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            Console.WriteLine(reader.ReadToEnd());
                        }

                }
                return string.Empty;

            }
        }

        /// <summary>
        /// POSTs to the cancel endpoint for the given link id with no request body. It
        /// authenticates with Basic credentials built from the key and secret strings declared in
        /// this method, not from SysConstants. Response reading and error handling match
        /// create_send_paymentlink.
        /// </summary>
        public string cancel_paymentlink(string payment_link_id)
        {
            string key = "YOUR_RAZORPAY_KEY_ID";
            string sec = "YOUR_RAZORPAY_KEY_SECRET";
            try
            {

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("https://api.razorpay.com/v1/payment_links/" + payment_link_id + "/cancel");

                UTF8Encoding encoding = new UTF8Encoding();
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                string username = string.Format("{0}:{1}", key, sec);
                var proxy = System.Convert.ToBase64String(
                System.Text.Encoding.ASCII.GetBytes(username));
                var token = string.Format("{0} {1}", "Basic", proxy);
                httpWebRequest.Headers[HttpRequestHeader.Authorization] = token;

                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                httpResponse.ToString();

                var httpStreamReader = new StreamReader(httpResponse.GetResponseStream());

                string sb = "";
                string line = null;

                while ((line = httpStreamReader.ReadLine()) != null)
                {
                    sb += line;
                }


                return sb;
            }
            catch (WebException wex)
            {
                using (WebResponse webResponse = wex.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)webResponse;
                    Console.WriteLine("Error code: {0}", httpResponse.StatusCode);
                    using (Stream data = webResponse.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            Console.WriteLine(reader.ReadToEnd());
                        }

                }
                return string.Empty;

            }
        }
    }
}
