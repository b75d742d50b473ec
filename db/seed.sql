-- The plainest reference data the jobs need.
INSERT INTO build_info (platform, build_no, is_force_update, store_url) VALUES
  ('android', '1.4.2', 1, 'https://play.google.com/store/apps/details?id=com.ralvora.app'),
  ('ios', '1.4.0', 0, NULL);

INSERT INTO food_category (meal_category_id, category_name, background_color) VALUES
  (1, 'Veg', '#E8F5E9'), (2, 'Non-Veg', '#FFEBEE');

INSERT INTO menu_section (menu_section_id, section_name, menu_section_img, display_order) VALUES
  (1, 'Breakfast', 'section_breakfast.png', 1), (2, 'Lunch', 'section_lunch.png', 2), (3, 'Extras', 'section_extras.png', 3);

INSERT INTO delivery_store (ds_id, ds_name, address_line1, city, pin_code, state, start_time, close_time, ds_lat, ds_long, ds_img_pth, delivery_store_status) VALUES
  (1, 'Indiranagar Kitchen', '12 100 Feet Road', 'Bengaluru', '560038', 'Karnataka', '07:00:00', '22:00:00', '12.9719', '77.6412', 'ds_1.png', 'open');

INSERT INTO delivery_area (delivery_area_id, area_name, city, pin_code, ds_id) VALUES
  (1, 'Indiranagar', 'Bengaluru', '560038', 1), (2, 'Domlur', 'Bengaluru', '560071', 1);

INSERT INTO role_master (role_id, role_name) VALUES
  (1, 'sa'), (2, 'user'), (3, 'admin'), (4, 'chef'), (5, 'customersupport'), (6, 'logistics'), (7, 'delivery'), (8, 'sales'), (9, 'finance');

-- Staff logins, one per role: user id 900000000<n>, password <role>@Ralvora1 (listed in README.md),
-- stored as StaticUtility.Encrypt stores passwords.
INSERT INTO admin_portal_login (admin_portal_login_id, name, user_id, password, role_id, ds_id) VALUES
  (1001, 'Sa User', '9000000001', '49z01LFisUSfpqwO/WfSsQ==', 1, 1),
  (1002, 'Admin User', '9000000002', 'ad5m0KIy3k62ME5goj7tLQ==', 3, 1),
  (1003, 'Chef User', '9000000003', 'h2hQXtHYMcTCKx/MxTCAAQ==', 4, 1),
  (1004, 'Customersupport User', '9000000004', 'QjeVK5cT4P0Ne5gTP7RiwdPq55EGHFzB9ryM+uB8MRY=', 5, 1),
  (1005, 'Logistics User', '9000000005', '7BdJT0sDYH8ZSZMawRpg3Bb1L2YMWVUvTwYz/mlbX40=', 6, 1),
  (1006, 'Delivery User', '9000000006', 'dzAZ91cKFLSlihbyRyZ1K1MbKefF5UweA9lNVzXgZdg=', 7, 1),
  (1007, 'Sales User', '9000000007', 'OInJKCWXn6b3S+85CW0eig==', 8, 1),
  (1008, 'Finance User', '9000000008', 'VPkGu+3Ui96bcLNPgA1Utb+KTJkyY4ulkWoOjIzi1UU=', 9, 1);

INSERT INTO activity_center (activity_center_id, name, address_1, city, pin_code, state, phone_1, short_name, kitchen_id) VALUES
  (1, 'Greenwood High School', '8 HAL 2nd Stage', 'Bengaluru', '560038', 'Karnataka', '8040000000', 'GHS', 1);

-- Menus of delivery store 1: the offer ids (menu_kitchen_info_id, the client's menu_summary_id) equal the menu ids
INSERT INTO menu_summary (menu_id, menu_name, menu_description, meal_category_id, menu_section_id, meal_type, is_add_on, mass_value, mass_unit, menu_slogan_text, menu_detail_info, menu_caution_text, created_on) VALUES
  (1, 'Masala Dosa', 'Crisp dosa with potato masala', 1, 1, 'breakfast', 0, 250, 'g', 'A South Indian classic', 'Served with chutney and sambar', 'Contains mustard', NOW()),
  (2, 'Idli Vada', 'Two idlis and a vada', 1, 1, 'breakfast', 0, 300, 'g', 'Soft and fluffy', 'Steamed rice cakes', '', NOW()),
  (3, 'Chicken Biryani', 'Dum biryani with raita', 2, 2, 'lunch', 0, 450, 'g', 'Slow cooked', 'Basmati rice and chicken', 'Spicy', NOW()),
  (4, 'Filter Coffee', 'Strong South Indian coffee', 1, 3, 'beverage', 1, 150, 'ml', '', '', '', NOW());

INSERT INTO menu_kitchen_info (menu_kitchen_info_id, menu_id, ds_id, kitchen_status, days_available) VALUES
  (1, 1, 1, 1, 'M,T,W,Th,F,S,Su'), (2, 2, 1, 1, 'M,T,W,Th,F,S,Su'), (3, 3, 1, 1, 'M,T,W,Th,F,S,Su'), (4, 4, 1, 1, 'M,T,W,Th,F,S,Su');

INSERT INTO menu_pricing (menu_pricing_id, menu_kitchen_info_id, menu_cost, mrp_cost, discount_value, discount_unit, mrp_after_discount, max_discount_amount, minimum_order_value) VALUES
  (1, 1, 80, 100, 10, '%', 90, 10, 0), (2, 2, 60, 70, 0, '%', 70, 0, 0), (3, 3, 200, 250, 20, '%', 200, 50, 0), (4, 4, 25, 30, 0, '%', 30, 0, 0);

INSERT INTO menu_addon_mapping (menu_id, add_on_menu_id, addon_status) VALUES (1, 4, 1), (2, 4, 1);

INSERT INTO menu_media_info (menu_id, real_img, active, created_on) VALUES
  (1, 'masala_dosa.png', 1, NOW()), (2, 'idli_vada.png', 1, NOW()), (3, 'chicken_biryani.png', 1, NOW()), (4, 'filter_coffee.png', 1, NOW());

INSERT INTO menu_ingredient (menu_id, ingredient, img_url) VALUES
  (1, 'Rice batter', 'rice.png'), (1, 'Potato', 'potato.png'), (3, 'Basmati rice', 'basmati.png'), (3, 'Chicken', 'chicken.png');

INSERT INTO banner_image (image_url, display_order) VALUES ('banner_breakfast.png', 1), ('banner_subscribe.png', 2);

INSERT INTO article (article_id, article_heading, article_text, media_url) VALUES
  (1, 'Why a warm breakfast matters', 'A warm, balanced breakfast keeps you going until lunch.', 'article_breakfast.png');

INSERT INTO subscription_pattern (subscription_pattern_id, pattern_name, pattern_value) VALUES
  (1, 'Weekdays', 'M,T,W,Th,F'), (2, 'Every day', 'M,T,W,Th,F,S,Su');

-- Delivery slots of store 1 (working times), its taxes and charges
INSERT INTO ds_working_time (kwt_id, ds_id, start_time, close_time, slot_delivery_price, created_on) VALUES
  (1, 1, '08:00:00', '10:00:00', 20, NOW()), (2, 1, '12:00:00', '14:00:00', 30, NOW());

INSERT INTO menu_slot_mapping (mdsi_id, ds_working_time_id, slot_status) VALUES
  (1, 1, 1), (2, 1, 1), (3, 2, 1), (4, 1, 1), (4, 2, 1);

INSERT INTO tax_master (tax_id, tax_name) VALUES (1, 'packaging'), (2, 'cgst'), (3, 'sgst'), (4, 'delivery');

INSERT INTO tax_charges_ds_mapping (ds_id, tax_id, charge_unit, charge_value, created_on) VALUES
  (1, 1, 'INR', 10, NOW()), (1, 2, '%', 2.5, NOW()), (1, 3, '%', 2.5, NOW());

INSERT INTO promo_code (promo_code, description, discount_value, discount_unit, max_discount_amount, minimum_order_value, valid_till) VALUES
  ('WELCOME50', 'Rs 50 off on orders above Rs 100', 50, 'INR', 50, 100, '2099-12-31');

INSERT INTO topup (topup_id, topup_name, topup_amount, credit_value) VALUES (1, 'Wallet 500', 500, 550);

-- A second store, closed, offering one menu
INSERT INTO delivery_store (ds_id, ds_name, address_line1, city, pin_code, state, delivery_store_status) VALUES
  (2, 'Koramangala Kitchen', '5 80 Feet Road', 'Bengaluru', '560034', 'Karnataka', 'closed');
INSERT INTO menu_kitchen_info (menu_kitchen_info_id, menu_id, ds_id) VALUES (5, 2, 2);
INSERT INTO menu_pricing (menu_kitchen_info_id, menu_cost, mrp_cost, mrp_after_discount) VALUES (5, 60, 70, 70);

-- Delivery persons of store 1 (staff with the delivery role), besides the delivery login above
INSERT INTO admin_portal_login (admin_portal_login_id, name, user_id, password, role_id, ds_id, phone_no) VALUES
  (1101, 'Ravi Kumar', '9000000101', 'dzAZ91cKFLSlihbyRyZ1K1MbKefF5UweA9lNVzXgZdg=', 7, 1, '9000000101'),
  (1102, 'Suresh Babu', '9000000102', 'dzAZ91cKFLSlihbyRyZ1K1MbKefF5UweA9lNVzXgZdg=', 7, 1, '9000000102');
