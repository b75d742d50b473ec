-- Sign-up, OTP, login and password (jobs C1, C2) and staff logins
DELIMITER //

-- New phone: a new customer (CustID 0). Known phone: CustID is its id, and Existing_CustID too once the
-- customer has a password (then sign-up is refused as a duplicate; OTP-only customers get a new OTP).
CREATE PROCEDURE sp_add_customer_registration(IN first_name VARCHAR(100), IN last_name VARCHAR(100), IN email_1 VARCHAR(100),
  IN phone_1 VARCHAR(20), IN status TINYINT, IN created_on DATETIME, IN updated_by VARCHAR(100), IN customer_img_url VARCHAR(255),
  IN customer_authentication VARCHAR(255), IN role_id INT, IN pwd VARCHAR(255))
BEGIN
  DECLARE l_id INT DEFAULT 0;
  DECLARE l_pwd VARCHAR(255);
  SELECT c.customer_id, c.password INTO l_id, l_pwd FROM customer_info c WHERE c.user_name = phone_1;
  IF l_id = 0 THEN
    INSERT INTO customer_info (first_name, last_name, email_1, phone_1, user_name, password, role_id, status, customer_img_url, customer_authentication, created_on, updated_by)
    VALUES (first_name, last_name, email_1, phone_1, phone_1, IFNULL(pwd, ''), role_id, status, customer_img_url, customer_authentication, created_on, updated_by);
    SELECT LAST_INSERT_ID() AS `@LID`, 0 AS CustID, 0 AS Existing_CustID;
  ELSE
    SELECT l_id AS `@LID`, l_id AS CustID, CASE WHEN l_pwd <> '' THEN l_id ELSE 0 END AS Existing_CustID;
  END IF;
END //

CREATE PROCEDURE sp_add_update_customer_otp_info(IN p_customer_id INT, IN p_telephoneno VARCHAR(20), IN p_otp VARCHAR(10), IN p_status TINYINT,
  IN p_mobile_make VARCHAR(50), IN p_mobile_model VARCHAR(50), IN p_device_id VARCHAR(100), IN p_gps_coordinates VARCHAR(100),
  IN p_fcm_registration_id VARCHAR(255), IN p_created_on DATETIME, IN p_created_by VARCHAR(100))
BEGIN
  INSERT INTO customer_otp_info (customer_id, telephoneno, otp, status, mobile_make, mobile_model, device_id, gps_coordinates, fcm_registration_id, created_on, created_by)
  VALUES (p_customer_id, p_telephoneno, p_otp, p_status, p_mobile_make, p_mobile_model, p_device_id, p_gps_coordinates, p_fcm_registration_id, p_created_on, p_created_by);
  IF IFNULL(p_fcm_registration_id, '') <> '' THEN
    UPDATE customer_info SET mobile_make = p_mobile_make, mobile_model = p_mobile_model, fcm_registration_id = p_fcm_registration_id WHERE customer_id = p_customer_id;
  END IF;
END //

-- The customer's current (latest) OTP
CREATE FUNCTION fn_current_otp_id(p_customer_id INT) RETURNS INT READS SQL DATA
  RETURN (SELECT MAX(otp_id) FROM customer_otp_info WHERE customer_id = p_customer_id) //

CREATE PROCEDURE sp_update_customer_otp_verification(IN p_customer_id INT, IN p_telephoneno VARCHAR(20), IN p_otp VARCHAR(10),
  IN p_curr_status TINYINT, IN p_updated_by VARCHAR(100))
BEGIN
  DECLARE l_otp_id INT;
  SELECT o.otp_id INTO l_otp_id FROM customer_otp_info o
  WHERE o.otp_id = fn_current_otp_id(p_customer_id) AND o.telephoneno = p_telephoneno AND o.otp = p_otp;
  IF l_otp_id IS NOT NULL THEN
    UPDATE customer_otp_info SET status = p_curr_status WHERE otp_id = l_otp_id;
    UPDATE customer_info SET is_verified = 1, updated_by = p_updated_by, updated_on = NOW() WHERE customer_id = p_customer_id;
    SELECT user_name, password FROM customer_info WHERE customer_id = p_customer_id;
  END IF;
END //

CREATE PROCEDURE sp_get_otp(IN p_user_id VARCHAR(50))
BEGIN
  SELECT o.otp FROM customer_info c JOIN customer_otp_info o ON o.otp_id = fn_current_otp_id(c.customer_id)
  WHERE c.user_name = p_user_id;
END //

CREATE PROCEDURE sp_get_resetpwd_info(IN p_userid VARCHAR(50))
BEGIN
  SELECT customer_id, first_name, user_name FROM customer_info WHERE user_name = p_userid AND status = 1;
END //

CREATE PROCEDURE sp_update_customer_reset_pwd(IN p_customer_id INT, IN p_new_pwd VARCHAR(255))
BEGIN
  UPDATE customer_info SET password = p_new_pwd, updated_on = NOW() WHERE customer_id = p_customer_id;
  SELECT user_name, password FROM customer_info WHERE customer_id = p_customer_id;
END //

-- pwd is either the current, verified OTP or the stored (encrypted) password
CREATE PROCEDURE sp_get_customer_login_info(IN username VARCHAR(50), IN pwd VARCHAR(255))
BEGIN
  SELECT c.customer_id, TRIM(CONCAT(c.first_name, ' ', c.last_name)) AS name, c.user_name, r.role_name AS role, c.navigation_screen
  FROM customer_info c JOIN role_master r ON r.role_id = c.role_id
  LEFT JOIN customer_otp_info o ON o.otp_id = fn_current_otp_id(c.customer_id)
  WHERE c.user_name = username AND c.status = 1 AND IFNULL(pwd, '') <> ''
    AND (c.password = pwd OR (o.otp = pwd AND o.status = 1));
END //

CREATE PROCEDURE sp_get_admin_login_info(IN user_id VARCHAR(50), IN pwd VARCHAR(255))
BEGIN
  SELECT a.admin_portal_login_id, a.name, a.user_id, r.role_name AS role, a.role_id, a.password_change_done
  FROM admin_portal_login a JOIN role_master r ON r.role_id = a.role_id
  WHERE a.user_id = user_id AND a.password = pwd AND a.status = 1;
END //

CREATE PROCEDURE sp_get_customer_list_by_search(IN p_customer_name VARCHAR(100), IN p_phone_no VARCHAR(20))
BEGIN
  SELECT customer_id, first_name, last_name, email_1, phone_1, user_name, wallet_balance, created_on
  FROM customer_info
  WHERE role_id = 2 AND (IFNULL(p_customer_name, '') = '' OR CONCAT(first_name, ' ', last_name) LIKE CONCAT('%', p_customer_name, '%'))
    AND (IFNULL(p_phone_no, '') = '' OR phone_1 LIKE CONCAT('%', p_phone_no, '%'))
  ORDER BY customer_id DESC;
END //

DELIMITER ;
