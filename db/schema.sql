-- RalvoRa tables (MariaDB). Loaded by db/load.sh before db/procedures/*.sql and db/seed.sql.

CREATE TABLE build_info (
  platform VARCHAR(20) PRIMARY KEY,
  build_no VARCHAR(20) NOT NULL,
  is_force_update TINYINT NOT NULL DEFAULT 0,
  store_url VARCHAR(255)
);

CREATE TABLE food_category (
  meal_category_id INT AUTO_INCREMENT PRIMARY KEY,
  category_name VARCHAR(100) NOT NULL,
  background_color VARCHAR(20) NOT NULL DEFAULT '#FFFFFF',
  status TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE menu_section (
  menu_section_id INT AUTO_INCREMENT PRIMARY KEY,
  section_name VARCHAR(100) NOT NULL,
  menu_section_img VARCHAR(255) NOT NULL DEFAULT '',
  display_order INT NOT NULL DEFAULT 0,
  status TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE role_master (
  role_id INT PRIMARY KEY,
  role_name VARCHAR(50) NOT NULL
);

CREATE TABLE delivery_store (
  ds_id INT AUTO_INCREMENT PRIMARY KEY,
  ds_name VARCHAR(100) NOT NULL,
  address_line1 VARCHAR(255), address_line2 VARCHAR(255),
  city VARCHAR(100), pin_code VARCHAR(10), state VARCHAR(100), country VARCHAR(100) DEFAULT 'India',
  start_time TIME NOT NULL DEFAULT '07:00:00', close_time TIME NOT NULL DEFAULT '22:00:00',
  gstn_uniqueid VARCHAR(50), ds_lat VARCHAR(30), ds_long VARCHAR(30), delivery_radius INT DEFAULT 5,
  ds_img_pth VARCHAR(255),
  delivery_store_status VARCHAR(10) NOT NULL DEFAULT 'open',
  status TINYINT NOT NULL DEFAULT 1,
  update_by VARCHAR(100), created_on DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE admin_portal_login (
  admin_portal_login_id INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(100) NOT NULL,
  user_id VARCHAR(50) NOT NULL UNIQUE,
  password VARCHAR(255) NOT NULL,
  role_id INT NOT NULL,
  ds_id INT NOT NULL DEFAULT 1,
  status TINYINT NOT NULL DEFAULT 1,
  password_change_done TINYINT NOT NULL DEFAULT 1,
  email VARCHAR(100), phone_no VARCHAR(20)
);

CREATE TABLE delivery_area (
  delivery_area_id INT AUTO_INCREMENT PRIMARY KEY,
  area_name VARCHAR(100) NOT NULL,
  sub_area_info VARCHAR(255) DEFAULT '',
  city VARCHAR(100), pin_code VARCHAR(10) NOT NULL,
  ds_id INT NOT NULL DEFAULT 1,
  status TINYINT NOT NULL DEFAULT 1,
  updated_by VARCHAR(100)
);

CREATE TABLE delivery_area_suggest (
  id INT AUTO_INCREMENT PRIMARY KEY,
  area_name VARCHAR(255) NOT NULL,
  created_on DATETIME, updated_by VARCHAR(100)
);

CREATE TABLE activity_center (
  activity_center_id INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(150) NOT NULL,
  address_1 VARCHAR(255), areainfo VARCHAR(255), city VARCHAR(100), pin_code VARCHAR(10),
  state VARCHAR(100), country VARCHAR(100) DEFAULT 'India', email_1 VARCHAR(100), phone_1 VARCHAR(20),
  short_name VARCHAR(50), kitchen_id INT NOT NULL DEFAULT 1,
  status TINYINT NOT NULL DEFAULT 1,
  updated_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE customer_info (
  customer_id INT AUTO_INCREMENT PRIMARY KEY,
  first_name VARCHAR(100) DEFAULT '', last_name VARCHAR(100) DEFAULT '',
  email_1 VARCHAR(100) DEFAULT '', phone_1 VARCHAR(20) NOT NULL,
  user_name VARCHAR(50) NOT NULL UNIQUE,
  password VARCHAR(255) NOT NULL DEFAULT '',
  role_id INT NOT NULL DEFAULT 2,
  status TINYINT NOT NULL DEFAULT 1,
  is_verified TINYINT NOT NULL DEFAULT 0,
  customer_img_url VARCHAR(255), customer_authentication VARCHAR(255),
  navigation_screen VARCHAR(50) NOT NULL DEFAULT 'home',
  mobile_make VARCHAR(50), mobile_model VARCHAR(50), fcm_registration_id VARCHAR(255),
  wallet_balance DECIMAL(10,2) NOT NULL DEFAULT 0,
  created_on DATETIME, updated_by VARCHAR(100), updated_on DATETIME
);

CREATE TABLE customer_otp_info (
  otp_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL, telephoneno VARCHAR(20) NOT NULL, otp VARCHAR(10) NOT NULL,
  status TINYINT NOT NULL DEFAULT 0,
  mobile_make VARCHAR(50), mobile_model VARCHAR(50), device_id VARCHAR(100), gps_coordinates VARCHAR(100),
  fcm_registration_id VARCHAR(255), created_on DATETIME, created_by VARCHAR(100)
);

CREATE TABLE customer_address_info (
  customer_address_info_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL,
  address_tag_name VARCHAR(100) NOT NULL,
  address_line_1 VARCHAR(255), address_line_2 VARCHAR(255), address_line_3 VARCHAR(255),
  city VARCHAR(100), pin_code VARCHAR(10), state VARCHAR(100), country VARCHAR(100),
  lattitude VARCHAR(30), longitude VARCHAR(30), landmark VARCHAR(255),
  activity_center_id INT,
  deliver_here TINYINT NOT NULL DEFAULT 0,
  status TINYINT NOT NULL DEFAULT 1,
  updated_by VARCHAR(100), updated_on DATETIME
);

CREATE TABLE menu_summary (
  menu_id INT AUTO_INCREMENT PRIMARY KEY,
  menu_name VARCHAR(150) NOT NULL UNIQUE,
  menu_description VARCHAR(500) DEFAULT '',
  meal_category_id INT NOT NULL, menu_section_id INT NOT NULL,
  meal_type VARCHAR(50) DEFAULT '',
  is_add_on TINYINT NOT NULL DEFAULT 0,
  mass_value DECIMAL(10,2) NOT NULL DEFAULT 0, mass_unit VARCHAR(10) NOT NULL DEFAULT 'g',
  menu_slogan_text VARCHAR(255) DEFAULT '', menu_detail_info VARCHAR(1000) DEFAULT '', menu_caution_text VARCHAR(255) DEFAULT '',
  status TINYINT NOT NULL DEFAULT 1,
  update_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE menu_media_info (
  menu_media_info_id INT AUTO_INCREMENT PRIMARY KEY,
  menu_id INT NOT NULL, menu_tag_name VARCHAR(100), thumb_img VARCHAR(255), real_img VARCHAR(255) NOT NULL,
  active TINYINT NOT NULL DEFAULT 1, updated_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE menu_ingredient (
  menu_ingredient_id INT AUTO_INCREMENT PRIMARY KEY,
  menu_id INT NOT NULL, ingredient VARCHAR(100) NOT NULL, img_url VARCHAR(255) DEFAULT ''
);

-- a menu offered in a delivery store (mdsi)
CREATE TABLE menu_kitchen_info (
  menu_kitchen_info_id INT AUTO_INCREMENT PRIMARY KEY,
  menu_id INT NOT NULL, ds_id INT NOT NULL,
  kitchen_status TINYINT NOT NULL DEFAULT 1,
  days_available VARCHAR(50) NOT NULL DEFAULT 'M,T,W,Th,F,S,Su',
  updated_by VARCHAR(100),
  UNIQUE KEY (menu_id, ds_id)
);

CREATE TABLE menu_pricing (
  menu_pricing_id INT AUTO_INCREMENT PRIMARY KEY,
  menu_kitchen_info_id INT NOT NULL UNIQUE,
  menu_cost DECIMAL(10,2) NOT NULL, mrp_cost DECIMAL(10,2) NOT NULL,
  discount_value DECIMAL(10,2) NOT NULL DEFAULT 0, discount_unit VARCHAR(10) NOT NULL DEFAULT '%',
  mrp_after_discount DECIMAL(10,2) NOT NULL,
  max_discount_amount DECIMAL(10,2) NOT NULL DEFAULT 0, minimum_order_value INT NOT NULL DEFAULT 0,
  updated_by VARCHAR(100)
);

CREATE TABLE menu_addon_mapping (
  menu_add_on_mapping_id INT AUTO_INCREMENT PRIMARY KEY,
  menu_id INT NOT NULL, add_on_menu_id INT NOT NULL,
  addon_status TINYINT NOT NULL DEFAULT 1,
  UNIQUE KEY (menu_id, add_on_menu_id)
);

-- working-time (delivery) slots of a delivery store
CREATE TABLE ds_working_time (
  kwt_id INT AUTO_INCREMENT PRIMARY KEY,
  ds_id INT NOT NULL, start_time TIME NOT NULL, close_time TIME NOT NULL,
  slot_delivery_price DECIMAL(10,2) NOT NULL DEFAULT 0,
  status TINYINT NOT NULL DEFAULT 1, update_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE menu_slot_mapping (
  ds_menu_time_slot_mapping_id INT AUTO_INCREMENT PRIMARY KEY,
  mdsi_id INT NOT NULL, ds_working_time_id INT NOT NULL,
  slot_status TINYINT NOT NULL DEFAULT 1,
  UNIQUE KEY (mdsi_id, ds_working_time_id)
);

CREATE TABLE ds_holiday (
  ds_holiday_id INT AUTO_INCREMENT PRIMARY KEY,
  ds_id INT NOT NULL, start_from DATETIME NOT NULL, start_to DATETIME NOT NULL,
  reason VARCHAR(255), created_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE tax_master (
  tax_id INT PRIMARY KEY,
  tax_name VARCHAR(50) NOT NULL
);

CREATE TABLE tax_charges_ds_mapping (
  tax_charges_ds_mapping_id INT AUTO_INCREMENT PRIMARY KEY,
  ds_id INT NOT NULL, tax_id INT NOT NULL,
  charge_unit VARCHAR(10) NOT NULL, charge_value DECIMAL(10,2) NOT NULL,
  description VARCHAR(255), tax_rule VARCHAR(255),
  status TINYINT NOT NULL DEFAULT 1, updated_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE customer_fav_menu (
  customer_fav_menu_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL, menu_kitchen_info_id INT NOT NULL,
  status TINYINT NOT NULL DEFAULT 1, updated_by VARCHAR(100),
  UNIQUE KEY (customer_id, menu_kitchen_info_id)
);

CREATE TABLE promo_code (
  promo_id INT AUTO_INCREMENT PRIMARY KEY,
  promo_code VARCHAR(30) NOT NULL UNIQUE,
  description VARCHAR(255),
  discount_value DECIMAL(10,2) NOT NULL, discount_unit VARCHAR(10) NOT NULL DEFAULT '%',
  max_discount_amount DECIMAL(10,2) NOT NULL DEFAULT 0, minimum_order_value DECIMAL(10,2) NOT NULL DEFAULT 0,
  valid_till DATE, status TINYINT NOT NULL DEFAULT 1
);

-- a cart becomes a customer_order when it is paid; status 'open' or 'booked'.
-- menu_summary_id in carts, orders and subscriptions is the menu_kitchen_info_id of the offer (v_store_menu).
CREATE TABLE cart (
  cart_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL DEFAULT 0,
  customer_thumbprint VARCHAR(255) NOT NULL DEFAULT '',
  ds_id INT NOT NULL DEFAULT 1,
  delivery_date DATE, delivery_slot_id INT NOT NULL DEFAULT 0,
  order_type VARCHAR(20) NOT NULL DEFAULT '0',
  delivery_address_id INT, kerbside_pickup_time DATETIME,
  promo_code VARCHAR(30),
  status VARCHAR(10) NOT NULL DEFAULT 'open',
  order_date DATETIME, created_on DATETIME, updated_by VARCHAR(100)
);

CREATE TABLE cart_detail (
  cart_detail_id INT AUTO_INCREMENT PRIMARY KEY,
  cart_id INT NOT NULL, menu_summary_id INT NOT NULL, qty INT NOT NULL DEFAULT 1,
  parent_cart_detail_id INT NOT NULL DEFAULT 0,
  created_on DATETIME
);

CREATE TABLE customer_order (
  customer_order_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL, cart_id INT, ds_id INT NOT NULL DEFAULT 1,
  delivery_date DATE NOT NULL, delivery_slot_id INT NOT NULL DEFAULT 0,
  order_type VARCHAR(20) NOT NULL DEFAULT 'delivery', delivery_address_id INT,
  kerbside_pickup_time DATETIME,
  item_total DECIMAL(10,2) NOT NULL DEFAULT 0, to_pay DECIMAL(10,2) NOT NULL DEFAULT 0,
  total_save_amount DECIMAL(10,2) NOT NULL DEFAULT 0,
  promo_code VARCHAR(30), promo_discount_amount DECIMAL(10,2) NOT NULL DEFAULT 0,
  payment_type VARCHAR(30), transaction_id VARCHAR(100),
  is_direct_pay TINYINT NOT NULL DEFAULT 1, is_cod TINYINT NOT NULL DEFAULT 0,
  order_status VARCHAR(20) NOT NULL DEFAULT 'booked',
  is_kot_dispatched TINYINT NOT NULL DEFAULT 0, is_dispatched TINYINT NOT NULL DEFAULT 0, is_delivered TINYINT NOT NULL DEFAULT 0,
  delivery_person_id INT, delivered_time DATETIME,
  comments VARCHAR(500) DEFAULT '', reason_for_cancel VARCHAR(500),
  subscription_id INT,
  payment_link_id VARCHAR(100), is_payment_link_paid TINYINT NOT NULL DEFAULT 0,
  created_on DATETIME, updated_by VARCHAR(100)
);

CREATE TABLE customer_order_detail (
  customer_order_detail_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_order_id INT NOT NULL, menu_summary_id INT NOT NULL, qty INT NOT NULL,
  final_cost DECIMAL(10,2) NOT NULL, final_cost_directpay DECIMAL(10,2) NOT NULL,
  is_add_on TINYINT NOT NULL DEFAULT 0, parent_detail_id INT NOT NULL DEFAULT 0, cart_detail_id INT,
  is_kot_dispatched TINYINT NOT NULL DEFAULT 0,
  status TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE payment_transaction (
  payment_transaction_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_order_id INT, customer_id INT,
  transaction_id VARCHAR(100), transaction_mode VARCHAR(30), transaction_dt DATETIME,
  amount DECIMAL(10,2) NOT NULL DEFAULT 0,
  refund_id VARCHAR(100), refund_date DATETIME, refund_amount DECIMAL(10,2),
  update_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE order_feedback (
  feedback_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_order_id INT NOT NULL, feedback_info VARCHAR(2000),
  update_by VARCHAR(100), created_on DATETIME
);

CREATE TABLE topup (
  topup_id INT AUTO_INCREMENT PRIMARY KEY,
  topup_name VARCHAR(100) NOT NULL,
  topup_amount DECIMAL(10,2) NOT NULL, credit_value DECIMAL(10,2) NOT NULL,
  status TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE customer_passbook (
  passbook_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL, transaction_text VARCHAR(255) NOT NULL,
  credit_debit VARCHAR(10) NOT NULL, transaction_value DECIMAL(10,2) NOT NULL,
  transaction_id VARCHAR(100), created_on DATETIME NOT NULL
);

CREATE TABLE subscription_pattern (
  subscription_pattern_id INT AUTO_INCREMENT PRIMARY KEY,
  pattern_name VARCHAR(100) NOT NULL, pattern_value VARCHAR(50) NOT NULL
);

-- status 1 = in the subscription cart, is_active 1 = subscribed
CREATE TABLE customer_subscription (
  csi_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL, menu_summary_id INT NOT NULL, qty INT NOT NULL DEFAULT 1,
  delivery_address_id INT, subscription_pattern_id INT,
  w_monday TINYINT NOT NULL DEFAULT 0, w_tuesday TINYINT NOT NULL DEFAULT 0, w_wednesday TINYINT NOT NULL DEFAULT 0,
  w_thursday TINYINT NOT NULL DEFAULT 0, w_friday TINYINT NOT NULL DEFAULT 0, w_saturday TINYINT NOT NULL DEFAULT 0,
  w_sunday TINYINT NOT NULL DEFAULT 0,
  start_date DATE, end_date DATE,
  status TINYINT NOT NULL DEFAULT 1, is_active TINYINT NOT NULL DEFAULT 0, is_paused TINYINT NOT NULL DEFAULT 0,
  created_on DATETIME, updated_by VARCHAR(100)
);

CREATE TABLE notification (
  notification_id INT AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL, notification_header VARCHAR(255), notification_text VARCHAR(1000),
  notification_type INT NOT NULL DEFAULT 1, for_date DATETIME, img_path VARCHAR(255) DEFAULT '',
  is_read TINYINT NOT NULL DEFAULT 0, created_on DATETIME NOT NULL
);

CREATE TABLE banner_image (
  banner_id INT AUTO_INCREMENT PRIMARY KEY,
  image_url VARCHAR(255) NOT NULL, display_order INT NOT NULL DEFAULT 0, status TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE article (
  article_id INT AUTO_INCREMENT PRIMARY KEY,
  article_heading VARCHAR(255) NOT NULL, article_text TEXT, media_url VARCHAR(255),
  status TINYINT NOT NULL DEFAULT 1
);

-- The menus offered in each delivery store with their pricing: the client's menu_summary_id is the
-- menu_kitchen_info_id of the offer, mid the menu_id.
CREATE VIEW v_store_menu AS
SELECT k.menu_kitchen_info_id AS menu_summary_id, k.ds_id, k.kitchen_status, k.days_available,
       m.menu_id AS mid, m.menu_name, m.menu_description, m.is_add_on, m.mass_value, m.mass_unit,
       m.menu_slogan_text, m.menu_detail_info, m.menu_caution_text,
       s.menu_section_id, s.section_name, s.menu_section_img, s.display_order,
       f.category_name, f.background_color,
       p.menu_cost, p.menu_cost AS menu_cost_membership, p.mrp_cost, p.discount_value, p.discount_unit, p.mrp_after_discount,
       p.mrp_after_discount AS final_cost, p.max_discount_amount, p.minimum_order_value,
       CASE WHEN EXISTS (SELECT 1 FROM menu_addon_mapping a JOIN menu_kitchen_info ak ON ak.menu_id = a.add_on_menu_id AND ak.ds_id = k.ds_id
                         WHERE a.menu_id = m.menu_id AND a.addon_status = 1) THEN 'yes' ELSE 'no' END AS has_add_on
FROM menu_kitchen_info k
JOIN menu_summary m ON m.menu_id = k.menu_id AND m.status = 1
JOIN menu_section s ON s.menu_section_id = m.menu_section_id
JOIN food_category f ON f.meal_category_id = m.meal_category_id
JOIN menu_pricing p ON p.menu_kitchen_info_id = k.menu_kitchen_info_id;
