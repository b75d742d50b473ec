-- Profile, phone change, addresses, notifications (jobs C3, C4, C5, C20)
DELIMITER //

CREATE PROCEDURE sp_get_customer_info(IN p_customer_id INT)
BEGIN
  SELECT customer_id, first_name, last_name, email_1, phone_1, user_name, customer_img_url, wallet_balance, mobile_make, mobile_model
  FROM customer_info WHERE customer_id = p_customer_id;
END //

CREATE PROCEDURE sp_update_customer_info(IN p_customer_id INT, IN p_first_name VARCHAR(100), IN p_email VARCHAR(100))
BEGIN
  UPDATE customer_info SET first_name = p_first_name, email_1 = p_email, updated_on = NOW() WHERE customer_id = p_customer_id;
  SELECT 'success';
END //

CREATE PROCEDURE sp_update_customer_change_email(IN p_customer_id INT, IN p_new_email VARCHAR(100), IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_info SET email_1 = p_new_email, updated_by = p_updated_by, updated_on = NOW() WHERE customer_id = p_customer_id;
END //

CREATE PROCEDURE sp_update_fcm_info(IN p_customer_id INT, IN p_mobile_make VARCHAR(50), IN p_mobile_model VARCHAR(50),
  IN p_fcm_registration_id VARCHAR(255), IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_info SET mobile_make = p_mobile_make, mobile_model = p_mobile_model, fcm_registration_id = p_fcm_registration_id,
    updated_by = p_updated_by, updated_on = NOW() WHERE customer_id = p_customer_id;
  SELECT 'success';
END //

-- p_OTP must be the customer's current OTP (sent to the old number by api/send_otp)
CREATE PROCEDURE sp_update_customer_change_userid(IN p_customer_id INT, IN p_new_user_id VARCHAR(50), IN p_updated_by VARCHAR(100), IN p_OTP VARCHAR(10))
BEGIN
  IF EXISTS (SELECT 1 FROM customer_otp_info WHERE otp_id = fn_current_otp_id(p_customer_id) AND otp = p_OTP) THEN
    IF EXISTS (SELECT 1 FROM customer_info WHERE user_name = p_new_user_id AND customer_id <> p_customer_id) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Duplicate user id';
    END IF;
    UPDATE customer_info SET user_name = p_new_user_id, phone_1 = p_new_user_id, updated_by = p_updated_by, updated_on = NOW()
    WHERE customer_id = p_customer_id;
    SELECT user_name, password FROM customer_info WHERE customer_id = p_customer_id;
  END IF;
END //

CREATE PROCEDURE sp_check_delivarable_pincodes(IN p_pin_code VARCHAR(10))
BEGIN
  SELECT CASE WHEN EXISTS (SELECT 1 FROM delivery_area WHERE pin_code = p_pin_code AND status = 1) THEN 'yes' ELSE 'no' END;
END //

CREATE PROCEDURE sp_check_existing_address_tags(IN p_customer_id INT, IN p_address_tag_name VARCHAR(100))
BEGIN
  SELECT CASE WHEN EXISTS (SELECT 1 FROM customer_address_info WHERE customer_id = p_customer_id AND address_tag_name = p_address_tag_name AND status = 1)
    THEN 'exist' ELSE 'not_exist' END;
END //

CREATE PROCEDURE sp_get_customer_address_list(IN p_customer_address_info_id INT, IN p_customer_id INT)
BEGIN
  SELECT a.customer_address_info_id, a.customer_id, a.address_tag_name, a.address_line_1, a.address_line_2, a.address_line_3,
         a.city, a.pin_code, a.state, a.country, a.lattitude, a.longitude, a.landmark, a.activity_center_id,
         ac.name AS activity_center_name, a.deliver_here
  FROM customer_address_info a LEFT JOIN activity_center ac ON ac.activity_center_id = a.activity_center_id
  WHERE a.customer_id = p_customer_id AND a.status = 1
    AND (p_customer_address_info_id = 0 OR a.customer_address_info_id = p_customer_address_info_id)
  ORDER BY a.customer_address_info_id;
END //

-- Makes the address the one the customer's orders are delivered to
CREATE PROCEDURE sp_update_deliver_here_address(IN p_customer_address_info_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_address_info a JOIN customer_address_info b ON b.customer_id = a.customer_id
  SET a.deliver_here = (a.customer_address_info_id = p_customer_address_info_id), a.updated_on = NOW()
  WHERE b.customer_address_info_id = p_customer_address_info_id AND b.status = 1;
END //

CREATE PROCEDURE sp_add_update_customer_address_info(IN p_customer_address_info_id INT, IN p_customer_id INT, IN p_address_tag_name VARCHAR(100),
  IN p_address_line_1 VARCHAR(255), IN p_address_line_2 VARCHAR(255), IN p_city VARCHAR(100), IN p_pin_code VARCHAR(10), IN p_state VARCHAR(100),
  IN p_country VARCHAR(100), IN p_deliver_here TINYINT, IN p_status TINYINT, IN p_updated_by VARCHAR(100), IN p_lattitude VARCHAR(30),
  IN p_longitude VARCHAR(30), IN p_landmark VARCHAR(255))
BEGIN
  DECLARE l_id INT DEFAULT p_customer_address_info_id;
  IF l_id = 0 THEN
    INSERT INTO customer_address_info (customer_id, address_tag_name, address_line_1, address_line_2, city, pin_code, state, country,
      lattitude, longitude, landmark, status, updated_by, updated_on)
    VALUES (p_customer_id, p_address_tag_name, p_address_line_1, p_address_line_2, p_city, p_pin_code, p_state, p_country,
      p_lattitude, p_longitude, p_landmark, p_status, p_updated_by, NOW());
    SET l_id = LAST_INSERT_ID();
  ELSE
    UPDATE customer_address_info SET address_tag_name = p_address_tag_name, address_line_1 = p_address_line_1, address_line_2 = p_address_line_2,
      city = p_city, pin_code = p_pin_code, state = p_state, country = p_country, lattitude = p_lattitude, longitude = p_longitude,
      landmark = p_landmark, updated_by = p_updated_by, updated_on = NOW()
    WHERE customer_address_info_id = l_id AND customer_id = p_customer_id AND status = 1;
  END IF;
  IF p_deliver_here THEN
    CALL sp_update_deliver_here_address(l_id, p_updated_by);
  END IF;
  CALL sp_get_customer_address_list(l_id, p_customer_id);
END //

CREATE PROCEDURE sp_add_update_customer_institution_address(IN p_customer_address_info_id INT, IN p_customer_id INT, IN p_address_tag_name VARCHAR(100),
  IN p_name VARCHAR(255), IN p_class_dept VARCHAR(255), IN p_sec_year VARCHAR(255), IN p_status TINYINT, IN p_updated_by VARCHAR(100),
  IN p_activity_center_id VARCHAR(10))
BEGIN
  DECLARE l_id INT DEFAULT p_customer_address_info_id;
  IF l_id = 0 THEN
    INSERT INTO customer_address_info (customer_id, address_tag_name, address_line_1, address_line_2, address_line_3, city, pin_code, state, country,
      activity_center_id, status, updated_by, updated_on)
    SELECT p_customer_id, p_address_tag_name, p_name, p_class_dept, p_sec_year, city, pin_code, state, country, activity_center_id, p_status, p_updated_by, NOW()
    FROM activity_center WHERE activity_center_id = p_activity_center_id;
    SET l_id = IF(ROW_COUNT() > 0, LAST_INSERT_ID(), 0);
  ELSE
    UPDATE customer_address_info a JOIN activity_center ac ON ac.activity_center_id = p_activity_center_id
    SET a.address_tag_name = p_address_tag_name, a.address_line_1 = p_name, a.address_line_2 = p_class_dept, a.address_line_3 = p_sec_year,
      a.city = ac.city, a.pin_code = ac.pin_code, a.state = ac.state, a.country = ac.country, a.activity_center_id = ac.activity_center_id,
      a.updated_by = p_updated_by, a.updated_on = NOW()
    WHERE a.customer_address_info_id = l_id AND a.customer_id = p_customer_id AND a.status = 1;
  END IF;
  CALL sp_get_customer_address_list(l_id, p_customer_id);
END //

CREATE PROCEDURE sp_remove_customer_address_info(IN p_customer_address_info_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  UPDATE customer_address_info SET status = 0, deliver_here = 0, updated_by = p_updated_by, updated_on = NOW()
  WHERE customer_address_info_id = p_customer_address_info_id;
END //

-- The customer's notifications, then the count of new ones (which are then marked read)
CREATE PROCEDURE sp_get_notification_list(IN p_customer_id INT)
BEGIN
  SELECT notification_id, notification_header, notification_text, notification_type, for_date, img_path, is_read, created_on
  FROM notification WHERE customer_id = p_customer_id ORDER BY notification_id DESC;
  SELECT COUNT(*) AS count FROM notification WHERE customer_id = p_customer_id AND is_read = 0;
  UPDATE notification SET is_read = 1 WHERE customer_id = p_customer_id AND is_read = 0;
END //

-- One row per registered device of the customer: each gets the push
CREATE PROCEDURE sp_add_notification_info(IN p_customer_id INT, IN p_fcm_header VARCHAR(255), IN p_fcm_content VARCHAR(1000),
  IN p_notification_type INT, IN p_for_date DATETIME, IN p_img_pth VARCHAR(255))
BEGIN
  INSERT INTO notification (customer_id, notification_header, notification_text, notification_type, for_date, img_path, created_on)
  VALUES (p_customer_id, p_fcm_header, p_fcm_content, p_notification_type, p_for_date, IFNULL(p_img_pth, ''), NOW());
  SELECT n.notification_id, c.fcm_registration_id, n.notification_header, n.notification_text, n.created_on, n.notification_type, n.img_path
  FROM notification n JOIN customer_info c ON c.customer_id = n.customer_id
  WHERE n.notification_id = LAST_INSERT_ID() AND IFNULL(c.fcm_registration_id, '') <> '';
END //

DELIMITER ;
