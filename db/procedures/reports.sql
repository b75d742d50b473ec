-- Payment links and reports (jobs A9, A10)
DELIMITER //

CREATE PROCEDURE sp_get_order_info_plink(IN p_order_id INT)
BEGIN
  SELECT c.phone_1 AS mobile_no, TRIM(CONCAT(c.first_name, ' ', c.last_name)) AS customer_name, o.to_pay
  FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id
  WHERE o.customer_order_id = p_order_id AND o.order_status = 'booked';
END //

CREATE PROCEDURE sp_update_plink_info(IN p_order_id INT, IN p_plink_id VARCHAR(100), IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_order SET payment_link_id = p_plink_id, is_payment_link_paid = 0 WHERE customer_order_id = p_order_id;
  SELECT IF(ROW_COUNT() > 0, 'payment link sent', 'order not found') AS `@retVal`;
END //

-- The payment link's callback: the payment is recorded against the order holding the link, which is then paid
CREATE PROCEDURE sp_update_plink_order(IN p_plink_id VARCHAR(100), IN p_transaction_id VARCHAR(100), IN p_transaction_mode VARCHAR(30),
  IN p_transaction_dt DATETIME, IN p_to_pay DOUBLE, IN p_updated_by VARCHAR(100))
BEGIN
  DECLARE l_order INT;
  DECLARE l_due DECIMAL(10,2);
  SELECT customer_order_id, to_pay INTO l_order, l_due FROM customer_order WHERE payment_link_id = p_plink_id;
  IF l_order IS NULL THEN
    SELECT 'payment link not found' AS `@retVal`;
  ELSEIF p_to_pay < l_due THEN
    SELECT 'payment does not cover the order' AS `@retVal`;
  ELSE
    INSERT INTO payment_transaction (customer_order_id, customer_id, transaction_id, transaction_mode, transaction_dt, amount, update_by, created_on)
    SELECT l_order, customer_id, p_transaction_id, p_transaction_mode, p_transaction_dt, p_to_pay, p_updated_by, NOW() FROM customer_order WHERE customer_order_id = l_order;
    UPDATE customer_order SET is_payment_link_paid = 1, is_cod = 0, payment_type = p_transaction_mode, transaction_id = p_transaction_id, updated_by = p_updated_by
    WHERE customer_order_id = l_order;
    SELECT 'success' AS `@retVal`;
  END IF;
END //

-- Order lines of a store in a date range, then the totals per day (activity centre 0 = all)
CREATE PROCEDURE sp_orders_report(IN p_date_from DATETIME, IN p_date_to DATETIME, IN p_ds_id INT, IN p_activity_center_id INT)
BEGIN
  SELECT o.customer_order_id, o.delivery_date, c.first_name, c.phone_1, v.menu_name, od.qty, od.final_cost_directpay AS amount, o.to_pay,
         o.payment_type, o.order_status, o.is_delivered
  FROM customer_order o JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id AND od.status = 1
  JOIN v_store_menu v ON v.menu_summary_id = od.menu_summary_id JOIN customer_info c ON c.customer_id = o.customer_id
  LEFT JOIN customer_address_info a ON a.customer_address_info_id = o.delivery_address_id
  WHERE o.ds_id = p_ds_id AND o.delivery_date BETWEEN DATE(p_date_from) AND DATE(p_date_to)
    AND (p_activity_center_id = 0 OR a.activity_center_id = p_activity_center_id)
  ORDER BY o.delivery_date, o.customer_order_id, od.customer_order_detail_id;
  SELECT o.delivery_date, COUNT(*) AS total_orders, SUM(o.order_status = 'cancelled') AS cancelled_orders,
         IFNULL(SUM(IF(o.order_status <> 'cancelled', o.to_pay, 0)), 0) AS total_amount
  FROM customer_order o LEFT JOIN customer_address_info a ON a.customer_address_info_id = o.delivery_address_id
  WHERE o.ds_id = p_ds_id AND o.delivery_date BETWEEN DATE(p_date_from) AND DATE(p_date_to)
    AND (p_activity_center_id = 0 OR a.activity_center_id = p_activity_center_id)
  GROUP BY o.delivery_date ORDER BY o.delivery_date;
END //

CREATE PROCEDURE sp_get_cancelled_orders_list(IN p_date_from DATETIME, IN p_date_to DATETIME, IN p_ds_id INT)
BEGIN
  SELECT o.customer_order_id, o.delivery_date, c.first_name, c.phone_1, o.to_pay, o.payment_type, o.reason_for_cancel, o.updated_by AS cancelled_by
  FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id
  WHERE o.ds_id = p_ds_id AND o.order_status = 'cancelled' AND o.delivery_date BETWEEN DATE(p_date_from) AND DATE(p_date_to)
  ORDER BY o.delivery_date, o.customer_order_id;
END //

CREATE PROCEDURE sp_get_institution_order_summary(IN p_date DATETIME, IN p_kitchen_id INT, IN p_activity_center_id INT)
BEGIN
  SELECT ac.activity_center_id, ac.name, COUNT(DISTINCT o.customer_order_id) AS order_count, IFNULL(SUM(od.qty), 0) AS total_qty
  FROM activity_center ac
  JOIN customer_address_info a ON a.activity_center_id = ac.activity_center_id
  JOIN customer_order o ON o.delivery_address_id = a.customer_address_info_id AND o.order_status = 'booked' AND o.delivery_date = DATE(p_date)
  JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id AND od.status = 1
  WHERE ac.kitchen_id = p_kitchen_id AND (p_activity_center_id = 0 OR ac.activity_center_id = p_activity_center_id)
  GROUP BY ac.activity_center_id, ac.name ORDER BY ac.name;
END //

CREATE PROCEDURE sp_get_feedback_report(IN p_date DATETIME, IN p_kitchen_id INT, IN p_activity_center_id INT)
BEGIN
  SELECT f.customer_order_id, o.delivery_date, c.first_name, c.phone_1, f.feedback_info, f.created_on
  FROM order_feedback f JOIN customer_order o ON o.customer_order_id = f.customer_order_id JOIN customer_info c ON c.customer_id = o.customer_id
  LEFT JOIN customer_address_info a ON a.customer_address_info_id = o.delivery_address_id
  WHERE o.ds_id = p_kitchen_id AND DATE(f.created_on) = DATE(p_date) AND (p_activity_center_id = 0 OR a.activity_center_id = p_activity_center_id)
  ORDER BY f.created_on;
END //

DELIMITER ;
