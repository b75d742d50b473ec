-- Cart (job C11 and the carts of C12-C14)
DELIMITER //

-- Moves the guest cart of the thumbprint to the customer, merging it into the customer's open cart.
CREATE PROCEDURE sp_update_cart_user(IN p_customer_id INT, IN p_customer_thumbprint VARCHAR(255), IN p_updated_by VARCHAR(100))
BEGIN
  DECLARE l_guest INT;
  DECLARE l_own INT;
  SELECT MAX(cart_id) INTO l_guest FROM cart WHERE customer_id = 0 AND customer_thumbprint = p_customer_thumbprint AND p_customer_thumbprint <> '' AND status = 'open';
  SELECT MAX(cart_id) INTO l_own FROM cart WHERE customer_id = p_customer_id AND status = 'open';
  IF l_guest IS NOT NULL THEN
    IF l_own IS NULL THEN
      UPDATE cart SET customer_id = p_customer_id, updated_by = p_updated_by WHERE cart_id = l_guest;
    ELSE
      UPDATE cart_detail SET cart_id = l_own WHERE cart_id = l_guest;
      DELETE FROM cart WHERE cart_id = l_guest;
    END IF;
  END IF;
  SELECT 'success';
END //

DELIMITER ;
