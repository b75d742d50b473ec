-- After the order: calendar, lists, details, cancellation and refunds, subscriptions, feedback (jobs C16-C19)
DELIMITER //

-- Subscriptions of the customer (T0) and orders delivered between two dates (T1), for the order calendar
CREATE PROCEDURE sp_calendar(IN p_customer_id INT, IN p_start DATE, IN p_end DATE)
BEGIN
  SELECT s.csi_id, s.created_on, s.is_paused, s.is_active, CONCAT(v.menu_name, ' x ', s.qty) AS menu_info,
         (SELECT mm.real_img FROM menu_media_info mm WHERE mm.menu_id = v.mid AND mm.active = 1 ORDER BY mm.menu_media_info_id LIMIT 1) AS media_url,
         s.w_monday, s.w_tuesday, s.w_wednesday, s.w_thursday, s.w_friday, s.w_saturday, s.w_sunday
  FROM customer_subscription s JOIN v_store_menu v ON v.menu_summary_id = s.menu_summary_id
  WHERE s.customer_id = p_customer_id AND s.status = 1;
  SELECT o.delivery_date, o.customer_order_id,
         (SELECT GROUP_CONCAT(CONCAT(v.menu_name, ' x ', od.qty) ORDER BY od.customer_order_detail_id SEPARATOR ', ')
          FROM customer_order_detail od JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
          WHERE od.customer_order_id = o.customer_order_id AND od.status = 1) AS menu_info,
         o.to_pay AS amount,
         (SELECT mm.real_img FROM customer_order_detail od JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
          JOIN menu_media_info mm ON mm.menu_id = v.mid AND mm.active = 1
          WHERE od.customer_order_id = o.customer_order_id ORDER BY od.customer_order_detail_id LIMIT 1) AS media_url,
         o.order_status, o.is_delivered, o.is_dispatched, IF(o.subscription_id IS NULL, 'false', 'true') AS is_subscription, o.subscription_id
  FROM customer_order o
  WHERE o.customer_id = p_customer_id AND o.delivery_date BETWEEN p_start AND p_end
  ORDER BY o.delivery_date, o.customer_order_id;
END //

CREATE PROCEDURE sp_get_order_calendar(IN p_customer_id INT, IN p_month INT, IN p_year INT)
BEGIN
  DECLARE l_start DATE DEFAULT MAKEDATE(p_year, 1) + INTERVAL (p_month - 1) MONTH;
  CALL sp_calendar(p_customer_id, l_start, LAST_DAY(l_start));
END //

CREATE PROCEDURE sp_get_order_calendar_by_range(IN p_customer_id INT, IN p_start DATETIME, IN p_end DATETIME)
BEGIN
  CALL sp_calendar(p_customer_id, DATE(p_start), DATE(p_end));
END //

-- One row per order, in the shape of the order summaries
CREATE PROCEDURE sp_order_summary_rows(IN p_customer_id INT, IN p_which VARCHAR(10))
BEGIN
  SELECT o.delivery_date, o.customer_order_id,
         (SELECT GROUP_CONCAT(CONCAT(v.menu_name, ' x ', od.qty) ORDER BY od.customer_order_detail_id SEPARATOR ', ')
          FROM customer_order_detail od JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
          WHERE od.customer_order_id = o.customer_order_id AND od.status = 1) AS menu_info,
         o.order_status, o.is_dispatched, o.is_delivered, o.to_pay AS amount, o.payment_type,
         CASE WHEN o.order_status = 'cancelled' THEN 'Order has been cancelled'
              WHEN o.is_delivered = 1 THEN 'Order has been delivered'
              WHEN o.is_dispatched = 1 THEN 'Order is on the way'
              ELSE CONCAT('Will be delivered on ', DATE_FORMAT(o.delivery_date, '%d-%m-%Y')) END AS delivery_text,
         IF(o.order_status = 'booked' AND o.is_dispatched = 0 AND o.is_kot_dispatched = 0, 'true', 'false') AS is_cancellable,
         IF(o.subscription_id IS NULL, 'false', 'true') AS is_subscription,
         (SELECT mm.real_img FROM customer_order_detail od JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
          JOIN menu_media_info mm ON mm.menu_id = v.mid AND mm.active = 1
          WHERE od.customer_order_id = o.customer_order_id ORDER BY od.customer_order_detail_id LIMIT 1) AS media_url
  FROM customer_order o
  WHERE o.customer_id = p_customer_id
    AND CASE p_which
          WHEN 'upcoming' THEN o.order_status = 'booked' AND o.is_delivered = 0 AND o.delivery_date >= CURDATE()
          WHEN 'active' THEN o.order_status = 'booked' AND o.is_delivered = 0
          ELSE o.order_status = 'cancelled' OR o.is_delivered = 1 OR o.delivery_date < CURDATE() END
  ORDER BY o.delivery_date, o.customer_order_id;
END //

CREATE PROCEDURE sp_get_upcoming_customer_order_summary_list(IN p_customer_id INT)
BEGIN
  CALL sp_order_summary_rows(p_customer_id, 'upcoming');
END //

CREATE PROCEDURE sp_get_customer_order_summary_list(IN p_customer_id INT)
BEGIN
  CALL sp_order_summary_rows(p_customer_id, 'active');
END //

CREATE PROCEDURE sp_get_customer_order_summary_list_archived(IN p_customer_id INT)
BEGIN
  CALL sp_order_summary_rows(p_customer_id, 'archived');
END //

-- The order's lines (unit costs), its charges and its header
CREATE PROCEDURE sp_customer_order_details(IN p_order_id INT)
BEGIN
  SELECT od.menu_summary_id AS msid, v.menu_name, v.mass_value, v.mass_unit,
         (SELECT mm.real_img FROM menu_media_info mm WHERE mm.menu_id = v.mid AND mm.active = 1 ORDER BY mm.menu_media_info_id LIMIT 1) AS menu_image,
         o.is_direct_pay, od.final_cost / od.qty AS final_cost, od.final_cost_directpay / od.qty AS final_cost_directpay, od.qty, od.is_add_on
  FROM customer_order o JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id AND od.status = 1
  JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id
  WHERE o.customer_order_id = p_order_id ORDER BY od.customer_order_detail_id;
  SELECT t.tax_name, m.charge_value FROM customer_order o
  JOIN tax_charges_ds_mapping m ON m.ds_id = o.ds_id AND m.status = 1 JOIN tax_master t ON t.tax_id = m.tax_id
  WHERE o.customer_order_id = p_order_id
  UNION ALL
  SELECT 'delivery', w.slot_delivery_price FROM customer_order o JOIN ds_working_time w ON w.kwt_id = o.delivery_slot_id
  WHERE o.customer_order_id = p_order_id;
  SELECT o.total_save_amount, o.customer_order_id, o.order_type, a.address_tag_name, a.address_line_1, a.address_line_2, a.city, a.pin_code,
         IFNULL(dp.name, '') AS delivered_by, o.delivered_time, o.order_status AS status, o.delivery_date, c.phone_1,
         o.payment_type, o.transaction_id, IFNULL(o.promo_code, '') AS promo_code, o.promo_discount_amount, o.to_pay
  FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id
  LEFT JOIN customer_address_info a ON a.customer_address_info_id = o.delivery_address_id
  LEFT JOIN admin_portal_login dp ON dp.admin_portal_login_id = o.delivery_person_id
  WHERE o.customer_order_id = p_order_id;
END //

-- Cancels a booked order not yet sent out: the customer's own, or any when staff ("admin_...") cancel it.
-- Answers the customer's phone number for the SMS.
CREATE PROCEDURE sp_cancel_order(IN p_customer_id INT, IN p_updated_by VARCHAR(100), IN p_order_id INT, IN p_reason VARCHAR(500))
BEGIN
  UPDATE customer_order SET order_status = 'cancelled', reason_for_cancel = p_reason, updated_by = p_updated_by
  WHERE customer_order_id = p_order_id AND order_status = 'booked' AND is_dispatched = 0 AND is_kot_dispatched = 0
    AND (customer_id = p_customer_id OR p_updated_by LIKE 'admin\_%');
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, this order cannot be cancelled.';
  END IF;
  SELECT c.phone_1 FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id WHERE o.customer_order_id = p_order_id;
END //

CREATE PROCEDURE sp_update_cancel_cart_order(IN p_customer_id INT, IN p_delivery_date DATETIME, IN p_updated_by VARCHAR(100), IN p_order_id INT)
BEGIN
  UPDATE customer_order SET order_status = 'cancelled', reason_for_cancel = 'cancelled by the customer', updated_by = p_updated_by
  WHERE customer_id = p_customer_id AND delivery_date = DATE(p_delivery_date) AND (p_order_id = 0 OR customer_order_id = p_order_id)
    AND order_status = 'booked' AND is_dispatched = 0 AND is_kot_dispatched = 0;
  SELECT IF(ROW_COUNT() > 0, 'success', 'no booked order to cancel');
END //

-- Takes a line (and its add-ons) out of the customer's booked order for that date; answers with that cart
CREATE PROCEDURE sp_update_remove_cart_order(IN p_customer_id INT, IN p_delivery_date DATETIME, IN p_updated_by VARCHAR(100), IN p_cart_detail_id INT)
BEGIN
  DECLARE l_order INT;
  DECLARE l_cart INT;
  SELECT o.customer_order_id, o.cart_id INTO l_order, l_cart FROM customer_order o JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id
  WHERE o.customer_id = p_customer_id AND o.delivery_date = DATE(p_delivery_date) AND o.order_status = 'booked' AND o.is_dispatched = 0
    AND od.cart_detail_id = p_cart_detail_id AND od.status = 1;
  IF l_order IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, this item is not in a booked order for that date.';
  END IF;
  UPDATE customer_order_detail SET status = 0 WHERE customer_order_id = l_order
    AND (cart_detail_id = p_cart_detail_id OR parent_detail_id = (SELECT x.customer_order_detail_id FROM (SELECT * FROM customer_order_detail) x
                                                                   WHERE x.customer_order_id = l_order AND x.cart_detail_id = p_cart_detail_id));
  DELETE FROM cart_detail WHERE cart_id = l_cart AND (cart_detail_id = p_cart_detail_id OR parent_cart_detail_id = p_cart_detail_id);
  UPDATE customer_order SET updated_by = p_updated_by,
    item_total = (SELECT IFNULL(SUM(final_cost_directpay), 0) FROM customer_order_detail WHERE customer_order_id = l_order AND status = 1),
    order_status = IF(EXISTS (SELECT 1 FROM customer_order_detail WHERE customer_order_id = l_order AND status = 1), order_status, 'cancelled')
  WHERE customer_order_id = l_order;
  CALL sp_cart_result(l_cart);
END //

CREATE PROCEDURE sp_get_refund_order_details(IN p_order_id INT)
BEGIN
  SELECT o.customer_order_id, o.created_on, p.amount AS paid_amount, IFNULL(p.transaction_id, '') AS id, IFNULL(p.refund_id, '') AS refund_id,
         p.refund_date, IFNULL(p.refund_amount, 0) AS amount, p.update_by, o.is_cod, IFNULL(o.reason_for_cancel, '') AS reason_for_cancel
  FROM customer_order o LEFT JOIN payment_transaction p ON p.customer_order_id = o.customer_order_id
  WHERE o.customer_order_id = p_order_id
  ORDER BY p.payment_transaction_id DESC LIMIT 1;
END //

CREATE PROCEDURE sp_update_refund_info(IN p_order_id INT, IN p_transaction_id VARCHAR(100), IN p_refund_id VARCHAR(100), IN p_transaction_dt DATETIME,
  IN p_to_pay DOUBLE, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE payment_transaction SET refund_id = p_refund_id, refund_date = NOW(), refund_amount = p_to_pay, update_by = p_updated_by
  WHERE customer_order_id = p_order_id AND transaction_id = p_transaction_id;
  SELECT IF(ROW_COUNT() > 0, 'success', 'no such payment for the order') AS success, c.phone_1 AS l_phone_no, p_to_pay AS p_to_pay
  FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id WHERE o.customer_order_id = p_order_id;
END //

-- Subscription rows in the shape the subscription parsers read; p_scope 'cart' (not yet active) or 'list'
CREATE PROCEDURE sp_subscription_rows(IN p_customer_id INT, IN p_msci_id INT, IN p_scope VARCHAR(10))
BEGIN
  SELECT s.csi_id, s.customer_id, IFNULL(s.delivery_address_id, 0) AS delivery_address_id, IFNULL(a.address_tag_name, '') AS address_tag_name,
         s.menu_summary_id, v.menu_name, v.menu_cost_membership AS menu_cost, s.qty,
         (SELECT mm.real_img FROM menu_media_info mm WHERE mm.menu_id = v.mid AND mm.active = 1 ORDER BY mm.menu_media_info_id LIMIT 1) AS media_url,
         IFNULL(s.subscription_pattern_id, 0) AS subscription_pattern_id,
         CONCAT_WS(',', IF(s.w_monday, 'M', NULL), IF(s.w_tuesday, 'T', NULL), IF(s.w_wednesday, 'W', NULL), IF(s.w_thursday, 'Th', NULL),
                   IF(s.w_friday, 'F', NULL), IF(s.w_saturday, 'S', NULL), IF(s.w_sunday, 'Su', NULL)) AS pattern_value,
         s.is_active, s.is_paused
  FROM customer_subscription s JOIN v_store_menu v ON v.menu_summary_id = s.menu_summary_id
  LEFT JOIN customer_address_info a ON a.customer_address_info_id = s.delivery_address_id
  WHERE s.status = 1 AND (p_customer_id = 0 OR s.customer_id = p_customer_id) AND (p_msci_id = 0 OR s.menu_summary_id = p_msci_id)
    AND (p_scope = 'list' OR s.is_active = 0)
  ORDER BY s.csi_id;
END //

CREATE PROCEDURE sp_customer_subscription_add_update(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_csci_id INT, IN p_mdsi_id INT,
  IN p_qty INT, IN p_delivery_address_id INT, IN p_pattern_id INT, IN p_start_date DATETIME, IN p_end_date DATETIME, IN p_status TINYINT,
  IN p_is_active TINYINT, IN p_is_paused TINYINT, IN p_is_monday TINYINT, IN p_is_tuesday TINYINT, IN p_is_wednesday TINYINT, IN p_is_thursday TINYINT,
  IN p_is_friday TINYINT, IN p_is_saturday TINYINT, IN p_is_sunday TINYINT, IN p_updated_by VARCHAR(100))
BEGIN
  IF p_csci_id = 0 THEN
    INSERT INTO customer_subscription (customer_id, menu_summary_id, qty, delivery_address_id, subscription_pattern_id, w_monday, w_tuesday, w_wednesday,
      w_thursday, w_friday, w_saturday, w_sunday, start_date, end_date, status, is_active, is_paused, created_on, updated_by)
    VALUES (p_customer_id, p_mdsi_id, p_qty, p_delivery_address_id, p_pattern_id, p_is_monday, p_is_tuesday, p_is_wednesday, p_is_thursday,
      p_is_friday, p_is_saturday, p_is_sunday, p_start_date, p_end_date, p_status, p_is_active, p_is_paused, NOW(), p_updated_by);
  ELSE
    UPDATE customer_subscription SET menu_summary_id = p_mdsi_id, qty = p_qty, delivery_address_id = p_delivery_address_id, subscription_pattern_id = p_pattern_id,
      w_monday = p_is_monday, w_tuesday = p_is_tuesday, w_wednesday = p_is_wednesday, w_thursday = p_is_thursday, w_friday = p_is_friday,
      w_saturday = p_is_saturday, w_sunday = p_is_sunday, updated_by = p_updated_by
    WHERE csi_id = p_csci_id AND customer_id = p_customer_id;
  END IF;
  CALL sp_subscription_rows(p_customer_id, 0, 'cart');
END //

CREATE PROCEDURE sp_remove_subscription_cart_item(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_csi_id INT)
BEGIN
  DELETE FROM customer_subscription WHERE csi_id = p_csi_id AND customer_id = p_customer_id AND is_active = 0;
  CALL sp_subscription_rows(p_customer_id, 0, 'cart');
END //

CREATE PROCEDURE sp_get_subscription_cart_info(IN p_customer_id INT, IN p_csi_id INT, IN p_msci_id INT)
BEGIN
  CALL sp_subscription_rows(p_customer_id, p_msci_id, 'cart');
END //

CREATE PROCEDURE sp_get_subscription_list(IN p_customer_id INT)
BEGIN
  CALL sp_subscription_rows(p_customer_id, 0, 'list');
END //

CREATE PROCEDURE sp_cancel_subscription(IN p_customer_id INT, IN p_csi_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_subscription SET status = 0, is_active = 0, updated_by = p_updated_by WHERE csi_id = p_csi_id AND customer_id = p_customer_id;
  CALL sp_subscription_rows(p_customer_id, 0, 'list');
END //

CREATE PROCEDURE sp_pause_subscription(IN p_customer_id INT, IN p_csi_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_subscription SET is_paused = 1, updated_by = p_updated_by WHERE csi_id = p_csi_id AND customer_id = p_customer_id AND status = 1;
  CALL sp_subscription_rows(p_customer_id, 0, 'list');
END //

CREATE PROCEDURE sp_restart_subscription(IN p_customer_id INT, IN p_csi_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_subscription SET is_paused = 0, is_active = 1, updated_by = p_updated_by WHERE csi_id = p_csi_id AND customer_id = p_customer_id AND status = 1;
  CALL sp_subscription_rows(p_customer_id, 0, 'list');
END //

CREATE PROCEDURE sp_add_update_feedback(IN p_customer_order_id INT, IN p_update_by VARCHAR(100), IN p_created_on DATETIME, IN _list VARCHAR(2000))
BEGIN
  IF EXISTS (SELECT 1 FROM order_feedback WHERE customer_order_id = p_customer_order_id) THEN
    UPDATE order_feedback SET feedback_info = _list, update_by = p_update_by, created_on = p_created_on WHERE customer_order_id = p_customer_order_id;
  ELSE
    INSERT INTO order_feedback (customer_order_id, feedback_info, update_by, created_on) VALUES (p_customer_order_id, _list, p_update_by, p_created_on);
  END IF;
  CALL sp_get_food_review(p_customer_order_id);
END //

CREATE PROCEDURE sp_get_food_review(IN p_customer_order_id INT)
BEGIN
  SELECT customer_order_id, feedback_info, update_by, created_on FROM order_feedback WHERE customer_order_id = p_customer_order_id;
END //

DELIMITER ;
