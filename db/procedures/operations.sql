-- Kitchen tickets, dispatch and delivery; customer support (jobs A6, A7, A8)
DELIMITER //

-- Order lines in the shape KotOrderlist reads: add-on lines carry their main line's customer_order_detail_id.
-- p_stage: 'kot' (booked orders), 'kot_done', 'dispatch_pending', 'delivery_pending', 'delivered'.
-- A delivery person sees only the orders assigned to them.
CREATE PROCEDURE sp_kot_rows(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT, IN p_date DATE, IN p_to_date DATE, IN p_stage VARCHAR(20))
BEGIN
  DECLARE l_delivery_person INT;
  SELECT admin_portal_login_id INTO l_delivery_person FROM admin_portal_login WHERE user_id = p_admin_user_id AND role_id = 7;
  SELECT o.customer_order_id, o.delivery_date, IF(od.parent_detail_id > 0, od.parent_detail_id, od.customer_order_detail_id) AS customer_order_detail_id,
         od.is_add_on, o.kerbside_pickup_time, o.created_on, o.order_type, o.comments, IF(o.subscription_id IS NULL, 0, 1) AS is_subscription,
         o.is_cod, IFNULL(o.payment_link_id, '') AS payment_link_id, o.is_payment_link_paid, DATE_FORMAT(o.delivery_date, '%d-%m-%Y') AS date_string,
         c.first_name, a.city, c.email_1, IFNULL(dp.name, '') AS delivery_person, a.pin_code, a.longitude, a.lattitude, o.to_pay,
         w.start_time AS slot_start_time, w.close_time AS slot_end_time, c.phone_1, a.address_line_1, a.address_line_2,
         CONCAT(TRIM(TRAILING '.00' FROM v.mass_value), ' ', v.mass_unit) AS menu_qty, v.menu_name, od.qty, od.qty AS no_of_unit, od.is_kot_dispatched
  FROM customer_order o
  JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id AND od.status = 1
  JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
  JOIN customer_info c ON c.customer_id = o.customer_id
  LEFT JOIN customer_address_info a ON a.customer_address_info_id = o.delivery_address_id
  LEFT JOIN ds_working_time w ON w.kwt_id = o.delivery_slot_id
  LEFT JOIN admin_portal_login dp ON dp.admin_portal_login_id = o.delivery_person_id
  WHERE o.ds_id = p_ds_id AND o.order_status = 'booked' AND o.delivery_date BETWEEN p_date AND p_to_date
    AND CASE p_stage
          WHEN 'kot' THEN TRUE
          WHEN 'kot_done' THEN o.is_kot_dispatched = 1
          WHEN 'dispatch_pending' THEN o.is_kot_dispatched = 1 AND o.is_dispatched = 0
          WHEN 'delivery_pending' THEN o.is_dispatched = 1 AND o.is_delivered = 0
          ELSE o.is_delivered = 1 END
    AND (l_delivery_person IS NULL OR p_stage IN ('kot', 'kot_done', 'dispatch_pending') OR o.delivery_person_id = l_delivery_person)
  ORDER BY o.delivery_date, o.customer_order_id, od.customer_order_detail_id;
END //

CREATE PROCEDURE sp_get_orderslist_for_kot(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT, IN p_date DATETIME)
BEGIN
  CALL sp_kot_rows(p_admin_user_id, p_ds_id, DATE(p_date), DATE(p_date), 'kot');
END //

CREATE PROCEDURE sp_update_kot_dispatch(IN p_co_id INT, IN p_update_by VARCHAR(100))
BEGIN
  UPDATE customer_order_detail SET is_kot_dispatched = 1 WHERE customer_order_id = p_co_id AND status = 1 AND is_kot_dispatched = 0;
  UPDATE customer_order SET is_kot_dispatched = 1, updated_by = p_update_by WHERE customer_order_id = p_co_id AND order_status = 'booked' AND is_kot_dispatched = 0;
  SELECT IF(ROW_COUNT() > 0, 'updated', 'all-dispatched') AS `@retVal`;
END //

CREATE PROCEDURE sp_get_orders_kot_dispacthed(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT, IN p_date DATETIME, IN p_activity_center_id INT)
BEGIN
  CALL sp_kot_rows(p_admin_user_id, p_ds_id, DATE(p_date), DATE(p_date), 'kot_done');
END //

CREATE PROCEDURE sp_get_delivery_person_list(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT)
BEGIN
  SELECT admin_portal_login_id AS delivery_person_id, name, phone_no, user_id FROM admin_portal_login
  WHERE role_id = 7 AND ds_id = p_ds_id AND status = 1 ORDER BY name;
END //

CREATE PROCEDURE sp_get_dispatch_pending_list(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT, IN p_date DATETIME)
BEGIN
  CALL sp_kot_rows(p_admin_user_id, p_ds_id, DATE(p_date), DATE(p_date), 'dispatch_pending');
END //

CREATE PROCEDURE sp_update_dispatch_status(IN p_order_id INT, IN p_update_by VARCHAR(100), IN p_deliveryPersonId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM admin_portal_login WHERE admin_portal_login_id = p_deliveryPersonId AND role_id = 7 AND status = 1) THEN
    SELECT 'delivery person not found' AS `@retVal`;
  ELSE
    UPDATE customer_order SET is_dispatched = 1, delivery_person_id = p_deliveryPersonId, updated_by = p_update_by
    WHERE customer_order_id = p_order_id AND order_status = 'booked' AND is_kot_dispatched = 1 AND is_delivered = 0;
    SELECT IF(ROW_COUNT() > 0, 'dispatched', 'order not ready for dispatch') AS `@retVal`;
  END IF;
END //

CREATE PROCEDURE sp_get_delivery_pending_list(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT, IN p_date DATETIME, IN p_to_date DATETIME)
BEGIN
  CALL sp_kot_rows(p_admin_user_id, p_ds_id, DATE(p_date), DATE(p_to_date), 'delivery_pending');
END //

CREATE PROCEDURE sp_update_delivery_status(IN p_order_id INT, IN p_update_by VARCHAR(100))
BEGIN
  UPDATE customer_order SET is_delivered = 1, delivered_time = NOW(), updated_by = p_update_by
  WHERE customer_order_id = p_order_id AND order_status = 'booked' AND is_dispatched = 1 AND is_delivered = 0;
  SELECT IF(ROW_COUNT() > 0, 'delivered', 'order not out for delivery') AS `@retVal`;
END //

CREATE PROCEDURE sp_get_delivered_list(IN p_admin_user_id VARCHAR(50), IN p_ds_id INT, IN p_date DATETIME, IN p_to_date DATETIME)
BEGIN
  CALL sp_kot_rows(p_admin_user_id, p_ds_id, DATE(p_date), DATE(p_to_date), 'delivered');
END //

-- Support staff register a customer by phone; a phone already registered answers with no "0" (a duplicate)
CREATE PROCEDURE sp_add_update_admin_customer_info(IN first_name VARCHAR(100), IN last_name VARCHAR(100), IN email_1 VARCHAR(100),
  IN phone_1 VARCHAR(20), IN status TINYINT, IN created_on DATETIME, IN updated_by VARCHAR(100), IN customer_img_url VARCHAR(255),
  IN customer_authentication VARCHAR(255), IN role_id INT, IN pwd VARCHAR(255))
BEGIN
  DECLARE l_id INT DEFAULT 0;
  SELECT c.customer_id INTO l_id FROM customer_info c WHERE c.user_name = phone_1;
  IF l_id = 0 THEN
    INSERT INTO customer_info (first_name, last_name, email_1, phone_1, user_name, password, role_id, status, customer_img_url, customer_authentication, created_on, updated_by)
    VALUES (first_name, last_name, email_1, phone_1, phone_1, IFNULL(pwd, ''), role_id, status, customer_img_url, customer_authentication, created_on, updated_by);
    SELECT LAST_INSERT_ID() AS `@LID`, 0 AS CustID, 0 AS Existing_CustID;
  ELSE
    SELECT l_id AS `@LID`, l_id AS CustID, l_id AS Existing_CustID;
  END IF;
END //

CREATE PROCEDURE sp_orders_by_customer_id(IN p_customer_id INT)
BEGIN
  SELECT o.customer_order_id, o.delivery_date, o.order_type, o.order_status, o.to_pay, o.payment_type, o.is_kot_dispatched, o.is_dispatched, o.is_delivered,
         o.comments, o.created_on,
         (SELECT GROUP_CONCAT(CONCAT(v.menu_name, ' x ', od.qty) ORDER BY od.customer_order_detail_id SEPARATOR ', ')
          FROM customer_order_detail od JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
          WHERE od.customer_order_id = o.customer_order_id AND od.status = 1) AS menu_info
  FROM customer_order o WHERE o.customer_id = p_customer_id ORDER BY o.customer_order_id DESC;
END //

CREATE PROCEDURE sp_update_order_comments(IN p_customer_order_id INT, IN p_comments VARCHAR(500))
BEGIN
  UPDATE customer_order SET comments = p_comments WHERE customer_order_id = p_customer_order_id;
  SELECT IF(EXISTS (SELECT 1 FROM customer_order WHERE customer_order_id = p_customer_order_id), 'success', 'order not found');
END //

DELIMITER ;
