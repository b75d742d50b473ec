-- Reference data and app info (job C6)
DELIMITER //

CREATE PROCEDURE sp_get_build_info(IN p_platform VARCHAR(20))
BEGIN
  SELECT CASE WHEN platform = 'android' THEN build_no ELSE '' END AS build_no_android,
         CASE WHEN platform = 'ios' THEN build_no ELSE '' END AS build_no_ios,
         is_force_update, store_url AS PlayStoreUrl
  FROM build_info WHERE platform = p_platform;
END //

CREATE PROCEDURE sp_get_food_category_info()
BEGIN
  SELECT meal_category_id, category_name, background_color FROM food_category WHERE status = 1 ORDER BY meal_category_id;
END //

CREATE PROCEDURE sp_get_menu_section_info()
BEGIN
  SELECT menu_section_id, section_name, menu_section_img FROM menu_section WHERE status = 1 ORDER BY display_order, menu_section_id;
END //

CREATE PROCEDURE sp_get_delivery_area_list()
BEGIN
  SELECT delivery_area_id, area_name, city, pin_code FROM delivery_area WHERE status = 1 ORDER BY area_name;
END //

CREATE PROCEDURE sp_add_update_delivery_area_suggest_info(IN p_area_name VARCHAR(255), IN p_created_on DATETIME, IN p_updated_by VARCHAR(100))
BEGIN
  INSERT INTO delivery_area_suggest (area_name, created_on, updated_by) VALUES (p_area_name, p_created_on, p_updated_by);
  SELECT LAST_INSERT_ID() AS `@LID`;
END //

DELIMITER ;
