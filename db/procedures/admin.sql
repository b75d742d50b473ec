-- Admin portal: menus, store offers, delivery areas, stores, dashboard (jobs A1-A5)
DELIMITER //

-- Field n (from 1) of a comma-separated item of a _list parameter ("a,b,c|a,b,c")
CREATE FUNCTION fn_field(p_item TEXT, p_n INT) RETURNS TEXT DETERMINISTIC
  RETURN SUBSTRING_INDEX(SUBSTRING_INDEX(p_item, ',', p_n), ',', -1) //

CREATE PROCEDURE sp_get_food_category()
BEGIN
  SELECT meal_category_id, category_name, background_color, status FROM food_category ORDER BY meal_category_id;
END //

CREATE PROCEDURE sp_get_menu_section()
BEGIN
  SELECT menu_section_id, section_name, menu_section_img, display_order, status FROM menu_section ORDER BY display_order, menu_section_id;
END //

CREATE PROCEDURE sp_get_menu_summary_info()
BEGIN
  SELECT m.menu_id, m.menu_name, m.menu_description, m.meal_category_id, f.category_name, m.menu_section_id, s.section_name, m.meal_type,
         m.is_add_on, m.status,
         (SELECT mm.real_img FROM menu_media_info mm WHERE mm.menu_id = m.menu_id AND mm.active = 1 ORDER BY mm.menu_media_info_id LIMIT 1) AS media_url
  FROM menu_summary m JOIN food_category f ON f.meal_category_id = m.meal_category_id JOIN menu_section s ON s.menu_section_id = m.menu_section_id
  ORDER BY m.menu_id;
END //

CREATE PROCEDURE sp_get_menu_summary_info_by_id(IN p_menu_id INT)
BEGIN
  SELECT m.menu_id, m.menu_name, m.menu_description, m.meal_category_id, m.menu_section_id, m.meal_type, m.is_add_on, m.status,
         m.mass_value, m.mass_unit, m.menu_slogan_text, m.menu_detail_info, m.menu_caution_text
  FROM menu_summary m WHERE m.menu_id = p_menu_id;
  SELECT menu_media_info_id, menu_id, real_img, active FROM menu_media_info WHERE menu_id = p_menu_id ORDER BY menu_media_info_id;
END //

-- One row per store, with this menu's offer and price there (ids 0 where it is not offered)
CREATE PROCEDURE sp_get_menu_kitchen_price_list(IN p_menu_id INT)
BEGIN
  SELECT p_menu_id AS menu_id, IFNULL(k.menu_kitchen_info_id, 0) AS menu_kitchen_info_id, d.ds_id AS kitchenId, d.ds_name,
         IFNULL(p.menu_pricing_id, 0) AS menu_pricing_id, IFNULL(p.menu_cost, 0) AS menu_cost, IFNULL(k.kitchen_status, 0) AS kitchen_status,
         IFNULL(p.mrp_cost, 0) AS mrp_cost, IFNULL(p.discount_value, 0) AS discount_value, IFNULL(p.discount_unit, '%') AS discount_unit,
         IFNULL(p.mrp_after_discount, 0) AS mrp_after_discount, IFNULL(k.days_available, '') AS days_available
  FROM delivery_store d
  LEFT JOIN menu_kitchen_info k ON k.ds_id = d.ds_id AND k.menu_id = p_menu_id
  LEFT JOIN menu_pricing p ON p.menu_kitchen_info_id = k.menu_kitchen_info_id
  WHERE d.status = 1 ORDER BY d.ds_id;
END //

CREATE PROCEDURE sp_get_admin_addon_menu_list(IN p_menu_id INT)
BEGIN
  SELECT p_menu_id AS menu_id, a.menu_id AS add_on_menu_id, a.menu_name, IFNULL(map.menu_add_on_mapping_id, 0) AS menu_add_on_mapping_id,
         IFNULL(map.addon_status, 0) AS addon_status
  FROM menu_summary a LEFT JOIN menu_addon_mapping map ON map.menu_id = p_menu_id AND map.add_on_menu_id = a.menu_id
  WHERE a.is_add_on = 1 AND a.status = 1 ORDER BY a.menu_id;
END //

-- Creates (p_menu_id 0) or updates a menu; a name another menu has is refused
CREATE PROCEDURE sp_add_update_menu_summary(IN p_menu_id INT, IN p_menu_name VARCHAR(150), IN p_menu_description VARCHAR(500), IN p_meal_category_id INT,
  IN p_menu_section_id INT, IN p_meal_type VARCHAR(50), IN p_is_add_on TINYINT, IN p_status TINYINT, IN p_update_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_id INT DEFAULT p_menu_id;
  IF EXISTS (SELECT 1 FROM menu_summary WHERE menu_name = p_menu_name AND menu_id <> p_menu_id) THEN
    SELECT 'duplicate' AS `@p_status`, 0 AS `@LID`;
  ELSE
    IF l_id = 0 THEN
      INSERT INTO menu_summary (menu_name, menu_description, meal_category_id, menu_section_id, meal_type, is_add_on, status, update_by, created_on)
      VALUES (p_menu_name, p_menu_description, p_meal_category_id, p_menu_section_id, p_meal_type, p_is_add_on, p_status, p_update_by, p_created_on);
      SET l_id = LAST_INSERT_ID();
    ELSE
      UPDATE menu_summary SET menu_name = p_menu_name, menu_description = p_menu_description, meal_category_id = p_meal_category_id,
        menu_section_id = p_menu_section_id, meal_type = p_meal_type, is_add_on = p_is_add_on, status = p_status, update_by = p_update_by
      WHERE menu_id = l_id;
    END IF;
    SELECT 'success' AS `@p_status`, l_id AS `@LID`;
  END IF;
END //

CREATE PROCEDURE sp_add_update_menu_media_info(IN p_menu_media_info_id INT, IN p_menu_id INT, IN p_menu_tag_name VARCHAR(100), IN p_thumb_img VARCHAR(255),
  IN p_real_img VARCHAR(255), IN p_active TINYINT, IN p_updated_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_id INT DEFAULT p_menu_media_info_id;
  IF NOT EXISTS (SELECT 1 FROM menu_summary WHERE menu_id = p_menu_id) THEN
    SET l_id = 0;
  ELSEIF l_id = 0 THEN
    INSERT INTO menu_media_info (menu_id, menu_tag_name, thumb_img, real_img, active, updated_by, created_on)
    VALUES (p_menu_id, p_menu_tag_name, p_thumb_img, p_real_img, p_active, p_updated_by, p_created_on);
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE menu_media_info SET menu_id = p_menu_id, menu_tag_name = p_menu_tag_name, thumb_img = p_thumb_img, real_img = p_real_img,
      active = p_active, updated_by = p_updated_by WHERE menu_media_info_id = l_id;
  END IF;
  SELECT l_id AS `@LID`;
END //

-- _list items: menu_id,menu_kitchen_info_id,kitchenId,menu_pricing_id,menu_cost,kitchen_status,mrp_cost,discount_value,discount_unit,mrp_after_discount
CREATE PROCEDURE sp_add_update_menu_kitchen_price_info(IN _list TEXT, IN p_update_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_rest TEXT DEFAULT IFNULL(_list, '');
  DECLARE l_item TEXT;
  DECLARE l_mki INT;
  WHILE l_rest <> '' DO
    SET l_item = SUBSTRING_INDEX(l_rest, '|', 1);
    SET l_rest = IF(LOCATE('|', l_rest) > 0, SUBSTRING(l_rest, LOCATE('|', l_rest) + 1), '');
    INSERT INTO menu_kitchen_info (menu_id, ds_id, kitchen_status, updated_by)
    VALUES (fn_field(l_item, 1), fn_field(l_item, 3), fn_field(l_item, 6) = 'True', p_update_by)
    ON DUPLICATE KEY UPDATE kitchen_status = VALUES(kitchen_status), updated_by = p_update_by;
    SELECT menu_kitchen_info_id INTO l_mki FROM menu_kitchen_info WHERE menu_id = fn_field(l_item, 1) AND ds_id = fn_field(l_item, 3);
    INSERT INTO menu_pricing (menu_kitchen_info_id, menu_cost, mrp_cost, discount_value, discount_unit, mrp_after_discount, updated_by)
    VALUES (l_mki, fn_field(l_item, 5), fn_field(l_item, 7), fn_field(l_item, 8), fn_field(l_item, 9), fn_field(l_item, 10), p_update_by)
    ON DUPLICATE KEY UPDATE menu_cost = VALUES(menu_cost), mrp_cost = VALUES(mrp_cost), discount_value = VALUES(discount_value),
      discount_unit = VALUES(discount_unit), mrp_after_discount = VALUES(mrp_after_discount), updated_by = p_update_by;
  END WHILE;
  SELECT 'success' AS `@retVal`;
END //

-- _list items: ds_menu_time_slot_mapping_id,mdsi_id,ds_working_time_id,slot_status
CREATE PROCEDURE sp_add_update_menu_kitchen_slot_info(IN _list TEXT, IN p_update_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_rest TEXT DEFAULT IFNULL(_list, '');
  DECLARE l_item TEXT;
  WHILE l_rest <> '' DO
    SET l_item = SUBSTRING_INDEX(l_rest, '|', 1);
    SET l_rest = IF(LOCATE('|', l_rest) > 0, SUBSTRING(l_rest, LOCATE('|', l_rest) + 1), '');
    INSERT INTO menu_slot_mapping (mdsi_id, ds_working_time_id, slot_status) VALUES (fn_field(l_item, 2), fn_field(l_item, 3), fn_field(l_item, 4) = 'True')
    ON DUPLICATE KEY UPDATE slot_status = VALUES(slot_status);
  END WHILE;
  SELECT 'success' AS `@retVal`;
END //

-- _list items: menu_id,add_on_menu_id,menu_add_on_mapping_id,addon_status
CREATE PROCEDURE sp_add_update_addon_menu_info(IN _list TEXT, IN p_update_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_rest TEXT DEFAULT IFNULL(_list, '');
  DECLARE l_item TEXT;
  WHILE l_rest <> '' DO
    SET l_item = SUBSTRING_INDEX(l_rest, '|', 1);
    SET l_rest = IF(LOCATE('|', l_rest) > 0, SUBSTRING(l_rest, LOCATE('|', l_rest) + 1), '');
    INSERT INTO menu_addon_mapping (menu_id, add_on_menu_id, addon_status) VALUES (fn_field(l_item, 1), fn_field(l_item, 2), fn_field(l_item, 4) = 'True')
    ON DUPLICATE KEY UPDATE addon_status = VALUES(addon_status);
  END WHILE;
  SELECT 'success' AS `@retVal`;
END //

CREATE PROCEDURE sp_get_menu_avail_days(IN p_menu_ds_info_id INT)
BEGIN
  SELECT days_available FROM menu_kitchen_info WHERE menu_kitchen_info_id = p_menu_ds_info_id;
END //

CREATE PROCEDURE sp_update_menu_kitchen_info_avail_days(IN p_menu_ds_info_id INT, IN p_days_available VARCHAR(50), IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE menu_kitchen_info SET days_available = p_days_available, updated_by = p_updated_by WHERE menu_kitchen_info_id = p_menu_ds_info_id;
  SELECT IF(ROW_COUNT() >= 0 AND EXISTS (SELECT 1 FROM menu_kitchen_info WHERE menu_kitchen_info_id = p_menu_ds_info_id), 'success', '') AS `@retVal`;
END //

-- Every working slot of the offer's store, with whether the menu is served in it
CREATE PROCEDURE sp_get_mki_slot_mappings(IN p_menu_ds_info_id INT)
BEGIN
  SELECT IFNULL(m.ds_menu_time_slot_mapping_id, 0) AS ds_menu_time_slot_mapping_id, k.menu_kitchen_info_id AS mdsi_id, w.kwt_id AS ds_working_time_id,
         w.start_time, w.close_time, IFNULL(m.slot_status, 0) AS slot_status
  FROM menu_kitchen_info k JOIN ds_working_time w ON w.ds_id = k.ds_id AND w.status = 1
  LEFT JOIN menu_slot_mapping m ON m.mdsi_id = k.menu_kitchen_info_id AND m.ds_working_time_id = w.kwt_id
  WHERE k.menu_kitchen_info_id = p_menu_ds_info_id ORDER BY w.start_time;
END //

CREATE PROCEDURE sp_get_admin_delivery_area_list()
BEGIN
  SELECT a.delivery_area_id, a.area_name, a.sub_area_info, a.city, a.pin_code, a.ds_id, d.ds_name, a.status
  FROM delivery_area a LEFT JOIN delivery_store d ON d.ds_id = a.ds_id ORDER BY a.delivery_area_id;
END //

CREATE PROCEDURE sp_add_update_delivery_area_info(IN p_delievry_area_id INT, IN p_area_name VARCHAR(100), IN p_sub_area_info VARCHAR(255), IN p_city VARCHAR(100),
  IN p_pin_code VARCHAR(10), IN p_updated_by VARCHAR(100))
BEGIN
  IF p_delievry_area_id = 0 THEN
    INSERT INTO delivery_area (area_name, sub_area_info, city, pin_code, ds_id, updated_by)
    VALUES (p_area_name, p_sub_area_info, p_city, p_pin_code, IFNULL((SELECT ds_id FROM admin_portal_login WHERE user_id = p_updated_by), 1), p_updated_by);
  ELSE
    UPDATE delivery_area SET area_name = p_area_name, sub_area_info = p_sub_area_info, city = p_city, pin_code = p_pin_code, status = 1, updated_by = p_updated_by
    WHERE delivery_area_id = p_delievry_area_id;
  END IF;
  SELECT 'success' AS `@retVal`;
END //

CREATE PROCEDURE sp_deactivate_delivery_area(IN p_delievry_area_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE delivery_area SET status = 0, updated_by = p_updated_by WHERE delivery_area_id = p_delievry_area_id;
  SELECT IF(ROW_COUNT() > 0, 'success', 'not found') AS `@retVal`;
END //

CREATE PROCEDURE sp_get_kitchen_info_by_id(IN p_ds_id INT)
BEGIN
  SELECT ds_id, ds_name, address_line1, address_line2, city, pin_code, state, country, start_time, close_time, gstn_uniqueid, ds_lat, ds_long,
         delivery_radius, ds_img_pth, delivery_store_status, status
  FROM delivery_store WHERE ds_id = p_ds_id;
END //

CREATE PROCEDURE sp_add_update_kitchen_info(IN p_dsId INT, IN p_name VARCHAR(100), IN p_address_line1 VARCHAR(255), IN p_address_line2 VARCHAR(255),
  IN p_city VARCHAR(100), IN p_pin_code VARCHAR(10), IN p_state VARCHAR(100), IN p_country VARCHAR(100), IN p_start_time DATETIME, IN p_close_time DATETIME,
  IN p_gstn_uniqueid VARCHAR(50), IN p_ds_lat VARCHAR(30), IN p_ds_long VARCHAR(30), IN p_delivery_radius INT, IN p_update_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_id INT DEFAULT p_dsId;
  IF l_id = 0 THEN
    INSERT INTO delivery_store (ds_name, address_line1, address_line2, city, pin_code, state, country, start_time, close_time, gstn_uniqueid, ds_lat, ds_long,
      delivery_radius, update_by, created_on)
    VALUES (p_name, p_address_line1, p_address_line2, p_city, p_pin_code, p_state, p_country, TIME(p_start_time), TIME(p_close_time), p_gstn_uniqueid,
      p_ds_lat, p_ds_long, p_delivery_radius, p_update_by, p_created_on);
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE delivery_store SET ds_name = p_name, address_line1 = p_address_line1, city = p_city, pin_code = p_pin_code,
      start_time = TIME(p_start_time), close_time = TIME(p_close_time), ds_lat = p_ds_lat, ds_long = p_ds_long, delivery_radius = p_delivery_radius,
      update_by = p_update_by
    WHERE ds_id = l_id;
  END IF;
  SELECT IF(EXISTS (SELECT 1 FROM delivery_store WHERE ds_id = l_id), 'success', 'not found') AS `@retVal`, l_id AS `@LID`;
END //

CREATE PROCEDURE sp_add_update_kitchen_image(IN p_ds_id INT, IN p_ds_img_pth VARCHAR(255), IN p_update_by VARCHAR(100))
BEGIN
  UPDATE delivery_store SET ds_img_pth = p_ds_img_pth, update_by = p_update_by WHERE ds_id = p_ds_id;
  SELECT IF(EXISTS (SELECT 1 FROM delivery_store WHERE ds_id = p_ds_id), p_ds_id, 0) AS `@LID`;
END //

CREATE PROCEDURE sp_get_kicthen_slots(IN p_ds_id INT)
BEGIN
  SELECT kwt_id, ds_id, start_time, close_time, slot_delivery_price, status FROM ds_working_time WHERE ds_id = p_ds_id ORDER BY start_time;
END //

CREATE PROCEDURE sp_add_update_kitchen_slots_info(IN p_ds_id INT, IN p_kwt_id INT, IN p_start_time DATETIME, IN p_close_time DATETIME,
  IN p_update_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_id INT DEFAULT p_kwt_id;
  IF l_id = 0 THEN
    INSERT INTO ds_working_time (ds_id, start_time, close_time, update_by, created_on)
    VALUES (p_ds_id, TIME(p_start_time), TIME(p_close_time), p_update_by, p_created_on);
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE ds_working_time SET start_time = TIME(p_start_time), close_time = TIME(p_close_time), update_by = p_update_by
    WHERE kwt_id = l_id AND ds_id = p_ds_id;
  END IF;
  SELECT IF(EXISTS (SELECT 1 FROM ds_working_time WHERE kwt_id = l_id AND ds_id = p_ds_id), 'success', 'not found') AS `@retVal`, l_id AS `@LID`;
END //

CREATE PROCEDURE sp_get_kitchen_holiday_list(IN p_ds_id INT)
BEGIN
  SELECT ds_holiday_id, ds_id, start_from, start_to, reason FROM ds_holiday WHERE ds_id = p_ds_id ORDER BY start_from;
END //

CREATE PROCEDURE sp_add_update_kitchen_holiday_info(IN p_ds_holiday_id INT, IN p_ds_id INT, IN p_start_from DATETIME, IN p_start_to DATETIME,
  IN p_reason VARCHAR(255), IN p_created_by VARCHAR(100), IN p_created_on DATETIME)
BEGIN
  DECLARE l_id INT DEFAULT p_ds_holiday_id;
  IF l_id = 0 THEN
    INSERT INTO ds_holiday (ds_id, start_from, start_to, reason, created_by, created_on) VALUES (p_ds_id, p_start_from, p_start_to, p_reason, p_created_by, p_created_on);
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE ds_holiday SET start_from = p_start_from, start_to = p_start_to, reason = p_reason WHERE ds_holiday_id = l_id AND ds_id = p_ds_id;
  END IF;
  SELECT IF(EXISTS (SELECT 1 FROM ds_holiday WHERE ds_holiday_id = l_id), 'success', 'not found') AS `@retVal`, l_id AS `@LID`;
END //

CREATE PROCEDURE sp_get_kitchen_tax_charges_list(IN p_ds_id INT)
BEGIN
  SELECT m.tax_charges_ds_mapping_id, m.ds_id, m.tax_id, t.tax_name, m.charge_unit, m.charge_value, m.status
  FROM tax_charges_ds_mapping m JOIN tax_master t ON t.tax_id = m.tax_id WHERE m.ds_id = p_ds_id ORDER BY m.tax_id;
END //

CREATE PROCEDURE sp_get_tax_master_info()
BEGIN
  SELECT tax_id, tax_name FROM tax_master ORDER BY tax_id;
END //

CREATE PROCEDURE sp_add_update_kitchen_tax_mapping(IN p_tax_charges_ds_mapping_id INT, IN p_ds_id INT, IN p_tax_id INT, IN p_charge_unit VARCHAR(10),
  IN p_charge_value DOUBLE, IN p_description VARCHAR(255), IN p_tax_rule VARCHAR(255), IN p_created_on DATETIME, IN p_updated_by VARCHAR(100))
BEGIN
  DECLARE l_id INT DEFAULT p_tax_charges_ds_mapping_id;
  IF l_id = 0 THEN
    SELECT tax_charges_ds_mapping_id INTO l_id FROM tax_charges_ds_mapping WHERE ds_id = p_ds_id AND tax_id = p_tax_id LIMIT 1;
  END IF;
  IF IFNULL(l_id, 0) = 0 THEN
    INSERT INTO tax_charges_ds_mapping (ds_id, tax_id, charge_unit, charge_value, description, tax_rule, updated_by, created_on)
    VALUES (p_ds_id, p_tax_id, p_charge_unit, p_charge_value, p_description, p_tax_rule, p_updated_by, p_created_on);
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE tax_charges_ds_mapping SET tax_id = p_tax_id, charge_unit = p_charge_unit, charge_value = p_charge_value, updated_by = p_updated_by, status = 1
    WHERE tax_charges_ds_mapping_id = l_id;
  END IF;
  SELECT l_id AS `@LID`, 'updated' AS `@retMsg`;
END //

CREATE PROCEDURE sp_add_update_activity_center(IN p_activity_centre_id INT, IN p_name VARCHAR(150), IN p_address_1 VARCHAR(255), IN p_areainfo VARCHAR(255),
  IN p_city VARCHAR(100), IN p_pin_code VARCHAR(10), IN p_state VARCHAR(100), IN p_country VARCHAR(100), IN p_email_1 VARCHAR(100), IN p_phone_1 VARCHAR(20),
  IN p_short_name VARCHAR(50), IN p_updated_by VARCHAR(100), IN p_created_on DATETIME, IN p_kitchen_id INT)
BEGIN
  DECLARE l_id INT DEFAULT p_activity_centre_id;
  IF l_id = 0 THEN
    INSERT INTO activity_center (name, address_1, areainfo, city, pin_code, state, country, email_1, phone_1, short_name, kitchen_id, updated_by, created_on)
    VALUES (p_name, p_address_1, p_areainfo, p_city, p_pin_code, p_state, p_country, p_email_1, p_phone_1, p_short_name, p_kitchen_id, p_updated_by, p_created_on);
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE activity_center SET name = p_name, address_1 = p_address_1, city = p_city, pin_code = p_pin_code, state = p_state, phone_1 = p_phone_1,
      short_name = p_short_name, kitchen_id = p_kitchen_id, updated_by = p_updated_by
    WHERE activity_center_id = l_id;
  END IF;
  SELECT IF(EXISTS (SELECT 1 FROM activity_center WHERE activity_center_id = l_id), 'success', 'not found') AS `@retVal`, l_id AS `@LID`;
END //

-- Dashboard of a store for a delivery date
CREATE PROCEDURE sp_get_orders_kitchen_admin(IN p_ds_id INT, IN p_order_date DATETIME)
BEGIN
  SELECT o.customer_order_id, o.delivery_date, c.first_name, c.phone_1, o.order_type, o.to_pay, o.payment_type, o.order_status,
         o.is_kot_dispatched, o.is_dispatched, o.is_delivered, w.start_time AS slot_start_time, w.close_time AS slot_end_time
  FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id LEFT JOIN ds_working_time w ON w.kwt_id = o.delivery_slot_id
  WHERE o.ds_id = p_ds_id AND o.delivery_date = DATE(p_order_date) ORDER BY o.customer_order_id;
END //

CREATE PROCEDURE sp_get_menu_order_summary(IN p_ds_id INT, IN p_date DATETIME, IN p_admin_user_id VARCHAR(50))
BEGIN
  SELECT v.menu_summary_id, v.menu_name, SUM(od.qty) AS total_qty, COUNT(DISTINCT o.customer_order_id) AS order_count
  FROM customer_order o JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id AND od.status = 1
  JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
  WHERE o.ds_id = p_ds_id AND o.delivery_date = DATE(p_date) AND o.order_status = 'booked'
  GROUP BY v.menu_summary_id, v.menu_name ORDER BY total_qty DESC, v.menu_name;
END //

CREATE PROCEDURE sp_get_todays_menu_list(IN p_ds_id INT)
BEGIN
  SELECT v.menu_summary_id, v.menu_name, v.section_name, v.mrp_after_discount, v.days_available
  FROM v_store_menu v
  WHERE v.ds_id = p_ds_id AND v.kitchen_status = 1
    AND FIND_IN_SET(ELT(WEEKDAY(CURDATE()) + 1, 'M', 'T', 'W', 'Th', 'F', 'S', 'Su'), REPLACE(v.days_available, ' ', '')) > 0
  ORDER BY v.display_order, v.menu_summary_id;
END //

-- Most ordered menus of the store in the week up to the date
CREATE PROCEDURE sp_get_trending_menu(IN p_ds_id INT, IN p_date DATETIME)
BEGIN
  SELECT v.menu_summary_id, v.menu_name, SUM(od.qty) AS total_qty
  FROM customer_order o JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id AND od.status = 1
  JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
  WHERE o.ds_id = p_ds_id AND o.order_status <> 'cancelled' AND o.delivery_date BETWEEN DATE(p_date) - INTERVAL 6 DAY AND DATE(p_date)
  GROUP BY v.menu_summary_id, v.menu_name ORDER BY total_qty DESC, v.menu_name LIMIT 10;
END //

CREATE PROCEDURE sp_get_admin_aggregate_order_info(IN p_ds_id INT, IN p_date DATETIME)
BEGIN
  SELECT COUNT(*) AS total_orders, SUM(order_status = 'booked') AS booked_orders, SUM(order_status = 'cancelled') AS cancelled_orders,
         SUM(is_delivered) AS delivered_orders, IFNULL(SUM(IF(order_status <> 'cancelled', to_pay, 0)), 0) AS total_sales,
         IFNULL(SUM(IF(order_status <> 'cancelled' AND is_cod = 1, to_pay, 0)), 0) AS cod_sales
  FROM customer_order WHERE ds_id = p_ds_id AND delivery_date = DATE(p_date);
END //

DELIMITER ;
