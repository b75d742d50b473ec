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
