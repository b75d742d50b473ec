-- Checkout and wallet (jobs C14, C15)
DELIMITER //

-- Turns the customer's open cart into a booked order and records the payment
CREATE PROCEDURE sp_update_payment_transaction(IN p_transaction_id VARCHAR(100), IN p_transaction_mode VARCHAR(30), IN p_transaction_dt DATETIME,
  IN p_to_pay DOUBLE, IN p_customer_id VARCHAR(20), IN p_cart_id VARCHAR(20), IN p_updated_by VARCHAR(100), IN p_is_direct_pay TINYINT)
BEGIN
  DECLARE l_order INT;
  IF NOT EXISTS (SELECT 1 FROM cart c JOIN cart_detail cd ON cd.cart_id = c.cart_id
                 WHERE c.cart_id = p_cart_id AND c.customer_id = p_customer_id AND c.status = 'open') THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sorry, there is no open cart to order.';
  END IF;
  INSERT INTO customer_order (customer_id, cart_id, ds_id, delivery_date, delivery_slot_id, order_type, delivery_address_id, kerbside_pickup_time,
    item_total, to_pay, total_save_amount, promo_code, promo_discount_amount, payment_type, transaction_id, is_direct_pay, is_cod, order_status, created_on, updated_by)
  SELECT c.customer_id, c.cart_id, c.ds_id, IFNULL(c.delivery_date, CURDATE() + INTERVAL 1 DAY), c.delivery_slot_id,
         IF(c.order_type = '0', 'delivery', c.order_type), c.delivery_address_id, c.kerbside_pickup_time,
         (SELECT SUM(cd.qty * v.mrp_after_discount) FROM cart_detail cd JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id WHERE cd.cart_id = c.cart_id),
         p_to_pay,
         (SELECT SUM(cd.qty * (v.mrp_cost - v.mrp_after_discount)) FROM cart_detail cd JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id WHERE cd.cart_id = c.cart_id)
           + fn_promo_discount(c.cart_id, p_is_direct_pay),
         c.promo_code, fn_promo_discount(c.cart_id, p_is_direct_pay), p_transaction_mode, p_transaction_id, p_is_direct_pay,
         p_transaction_mode = 'COD', 'booked', NOW(), p_updated_by
  FROM cart c WHERE c.cart_id = p_cart_id;
  SET l_order = LAST_INSERT_ID();
  INSERT INTO customer_order_detail (customer_order_id, menu_summary_id, qty, final_cost, final_cost_directpay, is_add_on, cart_detail_id)
  SELECT l_order, cd.menu_summary_id, cd.qty, cd.qty * v.menu_cost_membership, cd.qty * v.mrp_after_discount, cd.parent_cart_detail_id > 0, cd.cart_detail_id
  FROM cart_detail cd JOIN v_store_menu v ON v.menu_summary_id = cd.menu_summary_id WHERE cd.cart_id = p_cart_id ORDER BY cd.cart_detail_id;
  UPDATE customer_order_detail a JOIN cart_detail cd ON cd.cart_detail_id = a.cart_detail_id
  JOIN customer_order_detail p ON p.customer_order_id = l_order AND p.cart_detail_id = cd.parent_cart_detail_id
  SET a.parent_detail_id = p.customer_order_detail_id
  WHERE a.customer_order_id = l_order;
  INSERT INTO payment_transaction (customer_order_id, customer_id, transaction_id, transaction_mode, transaction_dt, amount, update_by, created_on)
  VALUES (l_order, p_customer_id, p_transaction_id, p_transaction_mode, p_transaction_dt, p_to_pay, p_updated_by, NOW());
  UPDATE cart SET status = 'booked', updated_by = p_updated_by WHERE cart_id = p_cart_id;
  SELECT 'success' AS success, 'Your order has been placed.' AS l_ret_line_1,
         CONCAT('Order ', o.customer_order_id, ' will be delivered on ', DATE_FORMAT(o.delivery_date, '%d-%m-%Y'), '.') AS l_ret_line_2,
         o.customer_order_id AS l_order_id, c.phone_1 AS l_phone_no, o.delivery_date AS l_delivery_date
  FROM customer_order o JOIN customer_info c ON c.customer_id = o.customer_id WHERE o.customer_order_id = l_order;
END //

CREATE PROCEDURE sp_get_topup_list()
BEGIN
  SELECT topup_id, topup_name, topup_amount, credit_value FROM topup WHERE status = 1 ORDER BY topup_id;
END //

-- A wallet top-up paid through Razorpay: the wallet is credited with the pack's value
CREATE PROCEDURE sp_update_customer_credits(IN p_transaction_id VARCHAR(100), IN p_transaction_mode VARCHAR(30), IN p_transaction_dt DATETIME,
  IN p_to_pay DOUBLE, IN p_customer_id INT, IN p_updated_by VARCHAR(100), IN p_topup_id INT)
BEGIN
  DECLARE l_credit DECIMAL(10,2);
  SELECT credit_value INTO l_credit FROM topup WHERE topup_id = p_topup_id;
  SET l_credit = IFNULL(l_credit, p_to_pay);
  INSERT INTO payment_transaction (customer_id, transaction_id, transaction_mode, transaction_dt, amount, update_by, created_on)
  VALUES (p_customer_id, p_transaction_id, p_transaction_mode, p_transaction_dt, p_to_pay, p_updated_by, NOW());
  UPDATE customer_info SET wallet_balance = wallet_balance + l_credit WHERE customer_id = p_customer_id;
  INSERT INTO customer_passbook (customer_id, transaction_text, credit_debit, transaction_value, transaction_id, created_on)
  VALUES (p_customer_id, 'Money added to wallet', 'CR', l_credit, p_transaction_id, NOW());
  SELECT wallet_balance FROM customer_info WHERE customer_id = p_customer_id;
END //

CREATE PROCEDURE sp_get_passbook(IN p_customer_id INT)
BEGIN
  SELECT DATE(created_on) AS tran_date, created_on, transaction_text, credit_debit, transaction_value
  FROM customer_passbook WHERE customer_id = p_customer_id ORDER BY created_on DESC, passbook_id DESC;
END //

DELIMITER ;
