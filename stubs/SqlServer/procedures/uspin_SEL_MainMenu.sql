-- Stands in for uspin_SEL_MainMenu: the active items of the mobile main menu (the caller's input holds no filter).
SELECT MenuID, MenuName, MenuNameEng, Icon, ViewOrder FROM mnMainMenu WHERE IsActive = 'Y' ORDER BY CAST(ViewOrder AS INTEGER);
