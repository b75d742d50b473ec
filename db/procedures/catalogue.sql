-- Home content, stores and institutions, menus, favourites (jobs C7, C8, C9, C10)
DELIMITER //

CREATE PROCEDURE sp_get_banner_image_list()
BEGIN
  SELECT banner_id, image_url, display_order FROM banner_image WHERE status = 1 ORDER BY display_order;
END //

CREATE PROCEDURE sp_get_articles_info()
BEGIN
  SELECT article_id, article_heading, media_url FROM article WHERE status = 1 ORDER BY article_id DESC;
END //

CREATE PROCEDURE sp_get_articles_detail_info(IN p_articleId INT)
BEGIN
  SELECT article_heading, article_text, media_url FROM article WHERE article_id = p_articleId;
END //

-- Customers and guests (role 0 or 2) see every open store; staff the store they belong to, sa all
CREATE PROCEDURE sp_get_kitchen_list(IN p_city VARCHAR(100), IN p_role_id INT, IN p_user_id VARCHAR(50))
BEGIN
  SELECT d.ds_id, d.ds_name, d.address_line1, d.city, d.pin_code, d.start_time, d.close_time, d.ds_img_pth, d.delivery_store_status
  FROM delivery_store d
  WHERE d.status = 1 AND (IFNULL(p_city, '') = '' OR d.city = p_city)
    AND (p_role_id IN (0, 1, 2) OR d.ds_id IN (SELECT ds_id FROM admin_portal_login WHERE user_id = p_user_id))
  ORDER BY d.ds_id;
END //

CREATE PROCEDURE sp_get_activity_center_list(IN p_city VARCHAR(100), IN p_kitchen_id INT)
BEGIN
  SELECT activity_center_id, name, short_name, address_1, city, pin_code, kitchen_id
  FROM activity_center
  WHERE status = 1 AND (IFNULL(p_city, '') = '' OR city = p_city) AND (p_kitchen_id = 0 OR kitchen_id = p_kitchen_id)
  ORDER BY name;
END //

-- The open cart of a customer, or of a guest's device when the customer id is 0
CREATE FUNCTION fn_open_cart(p_customer_id INT, p_thumbprint VARCHAR(255)) RETURNS INT READS SQL DATA
  RETURN (SELECT MAX(cart_id) FROM cart WHERE status = 'open'
          AND ((p_customer_id > 0 AND customer_id = p_customer_id)
            OR (p_customer_id = 0 AND customer_id = 0 AND customer_thumbprint = p_thumbprint AND IFNULL(p_thumbprint, '') <> ''))) //

-- Menu rows in the shape of MenuListInfo: the offer, its price, the caller's cart line and favourite flag
CREATE PROCEDURE sp_menu_rows(IN p_customer_id INT, IN p_thumbprint VARCHAR(255), IN p_ds_id INT, IN p_ms_id INT, IN p_fav_only TINYINT, IN p_promo_only TINYINT)
BEGIN
  DECLARE l_cart INT DEFAULT fn_open_cart(p_customer_id, p_thumbprint);
  SELECT v.section_name, v.menu_section_img, IFNULL(l_cart, '') AS cart_id,
         IFNULL((SELECT MIN(cd.cart_detail_id) FROM cart_detail cd WHERE cd.cart_id = l_cart AND cd.menu_summary_id = v.menu_summary_id AND cd.parent_cart_detail_id = 0), '') AS cart_detail_id,
         IFNULL((SELECT SUM(cd.qty) FROM cart_detail cd WHERE cd.cart_id = l_cart AND cd.menu_summary_id = v.menu_summary_id AND cd.parent_cart_detail_id = 0), 0) AS qty,
         CASE WHEN EXISTS (SELECT 1 FROM customer_order o JOIN customer_order_detail od ON od.customer_order_id = o.customer_order_id
                           WHERE p_customer_id > 0 AND o.customer_id = p_customer_id AND o.order_status = 'booked'
                             AND o.delivery_date >= CURDATE() AND od.menu_summary_id = v.menu_summary_id AND od.status = 1) THEN 1 ELSE 0 END AS is_booked,
         CASE WHEN v.kitchen_status = 1 THEN 'yes' ELSE 'no' END AS avail_status,
         v.menu_summary_id, v.mid, v.menu_name, v.menu_description, v.category_name, v.background_color, v.mass_value, v.mass_unit,
         v.menu_slogan_text, v.menu_detail_info, v.menu_caution_text,
         v.discount_value, v.discount_unit, v.max_discount_amount, v.minimum_order_value, v.mrp_cost, v.mrp_after_discount,
         v.menu_cost, v.menu_cost_membership, v.final_cost, v.has_add_on,
         CASE WHEN EXISTS (SELECT 1 FROM customer_fav_menu fm WHERE fm.customer_id = p_customer_id AND p_customer_id > 0
                           AND fm.menu_kitchen_info_id = v.menu_summary_id AND fm.status = 1) THEN 'yes' ELSE 'no' END AS fav_menu
  FROM v_store_menu v
  WHERE v.is_add_on = 0 AND (p_ds_id = 0 OR v.ds_id = p_ds_id) AND (p_ms_id = 0 OR v.menu_summary_id = p_ms_id)
    AND (p_promo_only = 0 OR v.discount_value > 0)
    AND (p_fav_only = 0 OR EXISTS (SELECT 1 FROM customer_fav_menu fm WHERE fm.customer_id = p_customer_id AND fm.menu_kitchen_info_id = v.menu_summary_id AND fm.status = 1))
  ORDER BY v.display_order, v.menu_section_id, v.menu_summary_id;
END //

CREATE PROCEDURE sp_store_status_and_media(IN p_ds_id INT, IN p_ms_id INT)
BEGIN
  SELECT delivery_store_status FROM delivery_store WHERE ds_id = p_ds_id;
  SELECT mm.menu_id, mm.real_img AS media_url FROM menu_media_info mm
  WHERE mm.active = 1 AND mm.menu_id IN (SELECT mid FROM v_store_menu WHERE ds_id = p_ds_id AND (p_ms_id = 0 OR menu_summary_id = p_ms_id))
  ORDER BY mm.menu_media_info_id;
END //

-- The promo menu: discounted menus of every store
CREATE PROCEDURE sp_get_menu_list(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_cart_id INT)
BEGIN
  CALL sp_menu_rows(p_customer_id, p_customer_thumbprint, 0, 0, 0, 1);
END //

CREATE PROCEDURE sp_get_menu_list_v2(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_cart_id INT, IN p_ds_id INT)
BEGIN
  CALL sp_menu_rows(p_customer_id, p_customer_thumbprint, p_ds_id, 0, 0, 0);
  CALL sp_store_status_and_media(p_ds_id, 0);
END //

CREATE PROCEDURE sp_get_menu_details(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_cart_id INT, IN p_ds_id INT, IN p_MS_Id INT)
BEGIN
  CALL sp_menu_rows(p_customer_id, p_customer_thumbprint, p_ds_id, p_MS_Id, 0, 0);
  CALL sp_store_status_and_media(p_ds_id, p_MS_Id);
  SELECT i.ingredient, i.img_url FROM menu_ingredient i JOIN menu_kitchen_info k ON k.menu_id = i.menu_id
  WHERE k.menu_kitchen_info_id = p_MS_Id ORDER BY i.menu_ingredient_id;
END //

CREATE PROCEDURE sp_get_menu_info_by_id(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_cart_id INT, IN p_kitchen_id INT, IN p_mki_id INT)
BEGIN
  CALL sp_menu_rows(p_customer_id, p_customer_thumbprint, p_kitchen_id, p_mki_id, 0, 0);
END //

-- Other menus of the same store and section first
CREATE PROCEDURE sp_get_recommended_menu(IN p_msId INT)
BEGIN
  SELECT r.menu_summary_id AS miid, r.mid AS menu_id, r.menu_summary_id, r.menu_name, r.menu_description, r.section_name,
         r.mrp_cost, r.mrp_after_discount, r.menu_cost,
         (SELECT mm.real_img FROM menu_media_info mm WHERE mm.menu_id = r.mid AND mm.active = 1 ORDER BY mm.menu_media_info_id LIMIT 1) AS media_url
  FROM v_store_menu m JOIN v_store_menu r ON r.ds_id = m.ds_id AND r.menu_summary_id <> m.menu_summary_id AND r.is_add_on = 0 AND r.kitchen_status = 1
  WHERE m.menu_summary_id = p_msId
  ORDER BY (r.menu_section_id = m.menu_section_id) DESC, r.menu_summary_id
  LIMIT 5;
END //

CREATE PROCEDURE sp_get_subscription_pattern()
BEGIN
  SELECT subscription_pattern_id, pattern_name, pattern_value FROM subscription_pattern ORDER BY subscription_pattern_id;
END //

CREATE PROCEDURE sp_get_addon_menu_by_menu_summary_id(IN p_menu_summary_id INT)
BEGIN
  SELECT a.menu_summary_id, a.mid AS menu_id, a.menu_name, a.menu_description, a.mass_value, a.mass_unit,
         a.menu_cost, a.mrp_cost, a.mrp_after_discount,
         (SELECT mm.real_img FROM menu_media_info mm WHERE mm.menu_id = a.mid AND mm.active = 1 ORDER BY mm.menu_media_info_id LIMIT 1) AS media_url
  FROM menu_kitchen_info k
  JOIN menu_addon_mapping map ON map.menu_id = k.menu_id AND map.addon_status = 1
  JOIN v_store_menu a ON a.mid = map.add_on_menu_id AND a.ds_id = k.ds_id AND a.kitchen_status = 1
  WHERE k.menu_kitchen_info_id = p_menu_summary_id
  ORDER BY a.menu_summary_id;
END //

-- Adds the menu to the customer's favourites, or takes it out when it is one
CREATE PROCEDURE sp_add_update_customer_fav_menu(IN p_menu_summary_id INT, IN p_menu_info_id INT, IN p_customer_id INT, IN p_updated_by VARCHAR(100))
BEGIN
  INSERT INTO customer_fav_menu (customer_id, menu_kitchen_info_id, status, updated_by) VALUES (p_customer_id, p_menu_summary_id, 1, p_updated_by)
  ON DUPLICATE KEY UPDATE status = 1 - status, updated_by = p_updated_by;
  SELECT menu_kitchen_info_id AS menu_summary_id, status FROM customer_fav_menu WHERE customer_id = p_customer_id AND menu_kitchen_info_id = p_menu_summary_id;
END //

CREATE PROCEDURE sp_get_customer_fav_menu_list(IN p_customer_id INT, IN p_cart_id INT)
BEGIN
  CALL sp_menu_rows(p_customer_id, '', 0, 0, 1, 0);
END //

DELIMITER ;
