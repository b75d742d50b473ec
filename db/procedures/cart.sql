-- Cart (job C11 and the carts of C12-C14)
DELIMITER //

-- Moves the guest cart of the thumbprint to the customer, merging it into the customer's open cart.
CREATE PROCEDURE sp_update_cart_user(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_updated_by VARCHAR(100))
BEGIN
  DECLARE l_guest INT;
  DECLARE l_own INT;
  SELECT MAX(cart_id) INTO l_guest FROM cart WHERE customer_id = 0 AND customer_thumbprint = p_customer_thumbprint AND p_customer_thumbprint <> '' AND status = 'open';
  SELECT MAX(cart_id) INTO l_own FROM cart WHERE customer_id = p_customer_id AND status = 'open';
  IF l_guest IS NOT NULL THEN
    IF l_own IS NULL THEN
      UPDATE cart SET customer_id = p_customer_id, updated_by = p_updated_by WHERE cart_id = l_guest;
    ELSE
      UPDATE cart_detail SET cart_id = l_own WHERE cart_id = l_guest;
      DELETE FROM cart WHERE cart_id = l_guest;
    END IF;
  END IF;
  SELECT 'success';
END //

DELIMITER ;

DELIMITER //

-- Promo discount of a cart: on the member total and on the direct-pay total
CREATE FUNCTION fn_promo_discount(p_cart_id INT, p_directpay TINYINT) RETURNS DECIMAL(10,2) READS SQL DATA
BEGIN
  DECLARE l_total DECIMAL(10,2);
  DECLARE l_discount DECIMAL(10,2) DEFAULT 0;
  SELECT SUM(cd.qty * IF(p_directpay, v.mrp_after_discount, v.menu_cost_membership)) INTO l_total
  FROM cart_detail cd JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id WHERE cd.cart_id = p_cart_id;
  SELECT CASE WHEN IFNULL(l_total, 0) < p.minimum_order_value THEN 0
              WHEN p.discount_unit = '%' THEN LEAST(l_total * p.discount_value / 100, IF(p.max_discount_amount > 0, p.max_discount_amount, l_total))
              ELSE LEAST(p.discount_value, l_total) END
    INTO l_discount
  FROM cart c JOIN promo_code p ON p.promo_code = c.promo_code WHERE c.cart_id = p_cart_id;
  RETURN IFNULL(l_discount, 0);
END //

-- The five result sets every cart procedure answers with (CartMenuListInfo): lines, charges, coupon, totals, media
CREATE PROCEDURE sp_cart_result(IN p_cart_id INT)
BEGIN
  SELECT IFNULL(c.delivery_date, CURDATE() + INTERVAL 1 DAY) AS delivery_date, c.cart_id, c.delivery_slot_id,
         IFNULL(w.slot_delivery_price, 0) AS slot_dellivery_price, c.ds_id, d.ds_name,
         c.order_type, IFNULL(c.delivery_address_id, '') AS delivery_address_id, a.address_tag_name, a.address_line_1, a.address_line_2, a.city, a.pin_code,
         c.kerbside_pickup_time, v.mass_value, v.mass_unit, v.section_name, v.menu_section_img, cd.cart_detail_id, cd.parent_cart_detail_id,
         v.menu_summary_id, v.menu_name, 0 AS is_booked, v.menu_description, v.category_name, v.background_color,
         v.discount_value, v.discount_unit, v.max_discount_amount, v.minimum_order_value, cd.qty, v.mrp_cost, v.mrp_after_discount,
         v.menu_cost, v.menu_cost_membership,
         (SELECT SUM(x.qty) FROM cart_detail x WHERE x.cart_id = c.cart_id) AS cart_total_qty,
         CASE WHEN EXISTS (SELECT 1 FROM customer_fav_menu fm WHERE fm.customer_id = c.customer_id AND fm.menu_kitchen_info_id = v.menu_summary_id AND fm.status = 1)
              THEN 'yes' ELSE 'no' END AS fav_menu,
         v.mid
  FROM cart c
  JOIN cart_detail cd ON cd.cart_id = c.cart_id
  JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id
  JOIN delivery_store d ON d.ds_id = c.ds_id
  LEFT JOIN ds_working_time w ON w.kwt_id = c.delivery_slot_id AND w.ds_id = c.ds_id
  LEFT JOIN customer_address_info a ON a.customer_address_info_id = c.delivery_address_id
  WHERE c.cart_id = p_cart_id
  ORDER BY IF(cd.parent_cart_detail_id = 0, cd.cart_detail_id, cd.parent_cart_detail_id), cd.cart_detail_id;

  SELECT t.tax_name, m.charge_unit, m.charge_value
  FROM cart c JOIN tax_charges_ds_mapping m ON m.ds_id = c.ds_id AND m.status = 1 JOIN tax_master t ON t.tax_id = m.tax_id
  WHERE c.cart_id = p_cart_id;

  SELECT fn_promo_discount(c.cart_id, 0) AS promo_discount_amount, fn_promo_discount(c.cart_id, 1) AS promo_discount_amount_directpay, c.promo_code
  FROM cart c WHERE c.cart_id = p_cart_id AND c.promo_code IS NOT NULL;

  SELECT IFNULL(SUM(o.to_pay), 0) AS already_paid, IFNULL(SUM(o.item_total), 0) AS all_future_cart_order_tot,
         IFNULL(SUM(o.item_total), 0) AS all_future_cart_order_directpay_tot
  FROM cart c JOIN customer_order o ON o.customer_id = c.customer_id AND c.customer_id > 0 AND o.order_status = 'booked' AND o.delivery_date >= CURDATE()
  WHERE c.cart_id = p_cart_id;

  SELECT mm.menu_id, mm.real_img AS media_url
  FROM menu_media_info mm WHERE mm.active = 1
    AND mm.menu_id IN (SELECT v.mid FROM cart_detail cd JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id WHERE cd.cart_id = p_cart_id);
END //

-- Adds one of a menu (to line p_cart_detail_id when given: the same menu, or an add-on of that line), or with
-- p_remove_menu takes one off line p_cart_detail_id; then answers with the cart.
CREATE PROCEDURE sp_add_update_cart_info(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_order_date DATETIME, IN p_status TINYINT,
  IN p_created_on DATETIME, IN p_updated_by VARCHAR(100), IN p_menu_summary_id INT, IN p_cart_detail_id INT, IN p_qty INT, IN p_remove_menu TINYINT)
BEGIN
  DECLARE l_cart INT DEFAULT fn_open_cart(p_customer_id, p_customer_thumbprint);
  DECLARE l_line_menu INT;
  DECLARE l_line INT;
  DECLARE l_ds INT;
  DECLARE l_is_add_on TINYINT;
  SELECT ds_id, is_add_on INTO l_ds, l_is_add_on FROM v_store_menu WHERE menu_summary_id = p_menu_summary_id;
  IF l_ds IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, this menu is not available';
  END IF;
  IF p_remove_menu THEN
    UPDATE cart_detail SET qty = qty - p_qty WHERE cart_detail_id = p_cart_detail_id AND cart_id = l_cart;
    DELETE FROM cart_detail WHERE cart_id = l_cart AND (qty <= 0 OR parent_cart_detail_id IN
      (SELECT cart_detail_id FROM (SELECT cart_detail_id FROM cart_detail WHERE cart_id = l_cart AND qty <= 0) gone));
  ELSE
    IF l_cart IS NULL THEN
      INSERT INTO cart (customer_id, customer_thumbprint, ds_id, delivery_date, delivery_slot_id, order_date, created_on, updated_by)
      VALUES (p_customer_id, IFNULL(p_customer_thumbprint, ''), l_ds, CURDATE() + INTERVAL 1 DAY,
              IFNULL((SELECT MIN(kwt_id) FROM ds_working_time WHERE ds_id = l_ds AND status = 1), 0), p_order_date, p_created_on, p_updated_by);
      SET l_cart = LAST_INSERT_ID();
    END IF;
    SELECT menu_summary_id INTO l_line_menu FROM cart_detail WHERE cart_detail_id = p_cart_detail_id AND cart_id = l_cart;
    IF l_line_menu = p_menu_summary_id THEN
      SET l_line = p_cart_detail_id;
    ELSEIF l_line_menu IS NOT NULL AND l_is_add_on THEN
      SELECT MAX(cart_detail_id) INTO l_line FROM cart_detail WHERE cart_id = l_cart AND parent_cart_detail_id = p_cart_detail_id AND menu_summary_id = p_menu_summary_id;
      IF l_line IS NULL THEN
        INSERT INTO cart_detail (cart_id, menu_summary_id, qty, parent_cart_detail_id, created_on) VALUES (l_cart, p_menu_summary_id, 0, p_cart_detail_id, p_created_on);
        SET l_line = LAST_INSERT_ID();
      END IF;
    ELSE
      SELECT MAX(cart_detail_id) INTO l_line FROM cart_detail WHERE cart_id = l_cart AND menu_summary_id = p_menu_summary_id AND parent_cart_detail_id = 0;
      IF l_line IS NULL THEN
        INSERT INTO cart_detail (cart_id, menu_summary_id, qty, parent_cart_detail_id, created_on) VALUES (l_cart, p_menu_summary_id, 0, 0, p_created_on);
        SET l_line = LAST_INSERT_ID();
      END IF;
    END IF;
    UPDATE cart_detail SET qty = qty + p_qty WHERE cart_detail_id = l_line;
    UPDATE cart SET updated_by = p_updated_by WHERE cart_id = l_cart;
  END IF;
  CALL sp_cart_result(l_cart);
END //

CREATE PROCEDURE sp_get_cart_info(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255))
BEGIN
  CALL sp_cart_result(fn_open_cart(p_customer_id, p_customer_thumbprint));
END //

CREATE PROCEDURE sp_get_add_on_chosen(IN p_cart_id INT, IN p_menu_summary_id INT, IN p_cart_detail_id INT)
BEGIN
  SELECT cd.cart_detail_id, cd.parent_cart_detail_id, cd.menu_summary_id, v.menu_name, cd.qty, v.menu_cost, v.mrp_after_discount
  FROM cart_detail cd JOIN cart_detail p ON p.cart_detail_id = cd.parent_cart_detail_id
  JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id
  WHERE cd.cart_id = p_cart_id AND p.menu_summary_id = p_menu_summary_id AND (p_cart_detail_id = 0 OR p.cart_detail_id = p_cart_detail_id)
  ORDER BY cd.cart_detail_id;
END //

-- The add-ons chosen with the latest line of this menu in the cart, for "repeat the last customisation"
CREATE PROCEDURE sp_check_repeat_addon(IN p_cart_id INT, IN p_menu_summary_id INT, IN p_cart_detail_id INT)
BEGIN
  SELECT v.menu_name,
         IFNULL((SELECT GROUP_CONCAT(a.menu_summary_id ORDER BY a.menu_summary_id) FROM cart_detail a WHERE a.parent_cart_detail_id = cd.cart_detail_id), '') AS addon_ids,
         cd.cart_detail_id
  FROM cart_detail cd JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id
  WHERE cd.cart_id = p_cart_id AND cd.menu_summary_id = p_menu_summary_id AND cd.parent_cart_detail_id = 0
    AND (p_cart_detail_id = 0 OR cd.cart_detail_id = p_cart_detail_id)
  ORDER BY cd.cart_detail_id DESC LIMIT 1;
END //

CREATE PROCEDURE sp_get_order_booked_dates(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255))
BEGIN
  SELECT DISTINCT o.delivery_date FROM customer_order o
  WHERE o.customer_id = p_customer_id AND p_customer_id > 0 AND o.order_status = 'booked' AND o.delivery_date >= CURDATE()
  ORDER BY o.delivery_date;
END //

CREATE PROCEDURE sp_get_user_cart_info(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255))
BEGIN
  SELECT cart_id AS cartID, ds_id AS kitchenID FROM cart WHERE cart_id = fn_open_cart(p_customer_id, p_customer_thumbprint);
END //

-- Delivery slots of every store for a date, with whether they can still be booked
CREATE PROCEDURE sp_get_delivery_slots(IN p_delivery_date DATETIME)
BEGIN
  SELECT w.kwt_id AS delivery_slot_id, w.ds_id, w.start_time AS slot_start_time, w.close_time AS slot_end_time, w.slot_delivery_price,
         CASE WHEN DATE(p_delivery_date) < CURDATE()
                OR TIMESTAMP(DATE(p_delivery_date), w.start_time) < NOW() + INTERVAL 2 HOUR
                OR EXISTS (SELECT 1 FROM ds_holiday h WHERE h.ds_id = w.ds_id AND DATE(p_delivery_date) BETWEEN DATE(h.start_from) AND DATE(h.start_to))
              THEN 'no' ELSE 'yes' END AS is_available
  FROM ds_working_time w JOIN delivery_store d ON d.ds_id = w.ds_id AND d.status = 1
  WHERE w.status = 1 ORDER BY w.ds_id, w.start_time;
END //

CREATE PROCEDURE sp_get_kitchen_timings(IN p_customer_id INT)
BEGIN
  SELECT d.start_time, d.close_time FROM delivery_store d
  WHERE d.ds_id = IFNULL((SELECT ds_id FROM cart WHERE cart_id = fn_open_cart(p_customer_id, '')), 1);
END //

CREATE PROCEDURE sp_update_order_date_slot_info(IN p_customer_id INT, IN p_delivery_date DATETIME, IN p_slot_id INT)
BEGIN
  DECLARE l_cart INT DEFAULT fn_open_cart(p_customer_id, '');
  DECLARE l_ds INT;
  SELECT ds_id INTO l_ds FROM cart WHERE cart_id = l_cart;
  IF l_cart IS NOT NULL THEN
    IF DATE(p_delivery_date) < CURDATE() THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, the delivery date has already passed.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM ds_working_time WHERE kwt_id = p_slot_id AND ds_id = l_ds AND status = 1) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, this delivery slot is not available.';
    END IF;
    IF EXISTS (SELECT 1 FROM ds_holiday h WHERE h.ds_id = l_ds AND DATE(p_delivery_date) BETWEEN DATE(h.start_from) AND DATE(h.start_to)) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, the kitchen is closed on the selected date.';
    END IF;
    UPDATE cart SET delivery_date = DATE(p_delivery_date), delivery_slot_id = p_slot_id WHERE cart_id = l_cart;
  END IF;
  CALL sp_cart_result(l_cart);
END //

-- Is the address the customer's, and in an area the cart's store delivers to?
CREATE PROCEDURE sp_verify_delivery_address(IN p_customer_id INT, IN p_order_type_id INT, IN p_delivery_address_id INT)
BEGIN
  SELECT CASE WHEN p_order_type_id <> 1 OR EXISTS (
      SELECT 1 FROM customer_address_info a
      JOIN delivery_area da ON da.pin_code = a.pin_code AND da.status = 1
      WHERE a.customer_address_info_id = p_delivery_address_id AND a.customer_id = p_customer_id AND a.status = 1
        AND da.ds_id = IFNULL((SELECT ds_id FROM cart WHERE cart_id = fn_open_cart(p_customer_id, '')), da.ds_id))
    THEN 'available' ELSE 'notavailable' END;
END //

CREATE PROCEDURE sp_update_order_type(IN p_customer_id INT, IN p_order_type_id INT, IN p_delivery_address_id INT)
BEGIN
  DECLARE l_cart INT DEFAULT fn_open_cart(p_customer_id, '');
  UPDATE cart SET order_type = ELT(p_order_type_id, 'delivery', 'dinein', 'pickup', 'aggregator'),
    delivery_address_id = IF(p_order_type_id = 1, p_delivery_address_id, NULL)
  WHERE cart_id = l_cart;
  CALL sp_cart_result(l_cart);
END //

-- Orders close two hours before the start of the cart's delivery slot
CREATE PROCEDURE sp_verify_cutoff_time(IN p_customer_id INT)
BEGIN
  SELECT CASE WHEN c.cart_id IS NULL OR TIMESTAMP(c.delivery_date, IFNULL(w.start_time, '00:00:00')) - INTERVAL 2 HOUR > NOW()
              THEN 'allowed' ELSE DATE_FORMAT(c.delivery_date, '%d-%m-%Y') END
  FROM (SELECT 1) one
  LEFT JOIN cart c ON c.cart_id = fn_open_cart(p_customer_id, '')
  LEFT JOIN ds_working_time w ON w.kwt_id = c.delivery_slot_id;
END //

CREATE PROCEDURE sp_get_kitchen_status(IN p_cartId INT)
BEGIN
  SELECT IFNULL((SELECT d.delivery_store_status FROM cart c JOIN delivery_store d ON d.ds_id = c.ds_id WHERE c.cart_id = p_cartId), 'closed');
END //

CREATE PROCEDURE sp_get_promocode_list()
BEGIN
  SELECT promo_id, promo_code, description, discount_value, discount_unit, max_discount_amount, minimum_order_value, valid_till
  FROM promo_code WHERE status = 1 AND (valid_till IS NULL OR valid_till >= CURDATE()) ORDER BY promo_id;
END //

CREATE PROCEDURE sp_apply_promo(IN p_customerId INT, IN p_promo_code VARCHAR(30))
BEGIN
  DECLARE l_cart INT DEFAULT fn_open_cart(p_customerId, '');
  IF l_cart IS NULL OR NOT EXISTS (SELECT 1 FROM promo_code WHERE promo_code = p_promo_code AND status = 1 AND (valid_till IS NULL OR valid_till >= CURDATE())) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, this promo code is not valid.';
  END IF;
  UPDATE cart SET promo_code = p_promo_code WHERE cart_id = l_cart;
  IF fn_promo_discount(l_cart, 0) = 0 THEN
    UPDATE cart SET promo_code = NULL WHERE cart_id = l_cart;
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, the cart total is below the minimum order value of this promo code.';
  END IF;
  CALL sp_cart_result(l_cart);
END //

CREATE PROCEDURE sp_remove_promo(IN p_customerId INT)
BEGIN
  DECLARE l_cart INT DEFAULT fn_open_cart(p_customerId, '');
  UPDATE cart SET promo_code = NULL WHERE cart_id = l_cart;
  CALL sp_cart_result(l_cart);
END //

DELIMITER ;
