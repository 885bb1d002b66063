-- Stands in for the SQL Server procedure uspsm_SEL_smMaiMenu_Web: the web main menu of one user
-- (<User><UserID>). Five result sets: Screen (the screens the user may read, with the rights),
-- GrandParent (modules), Parent (menu groups), Child (menu items = screens), and the user's SiteID
-- and Gender.
SELECT s.ScreenID, s.FormName, s.NameSpace, s.Descr, s.DescrEng, s.ModuleID,
       p.ReadPermission, p.InsertPermission, p.ModifyPermission, p.DeletePermission, p.ExecutePermission
  FROM smScreen s JOIN smUserPermission p ON p.FormName = s.FormName
 WHERE p.UserID = @UserID AND p.ReadPermission = 'Y'
 ORDER BY s.ModuleID, s.ScreenID;

WITH child AS (SELECT m.MenuID, m.ParentID FROM smMenu m
                 JOIN smScreen s ON s.ScreenID = m.ScreenID
                 JOIN smUserPermission p ON p.FormName = s.FormName AND p.UserID = @UserID AND p.ReadPermission = 'Y'
                WHERE m.MenuLevel = '3'),
     parent AS (SELECT m.MenuID, m.ParentID FROM smMenu m WHERE m.MenuLevel = '2' AND m.MenuID IN (SELECT ParentID FROM child))
SELECT g.MenuID, g.Descr, g.ViewOrder
  FROM smMenu g
 WHERE g.MenuLevel = '1' AND g.MenuID IN (SELECT ParentID FROM parent)
 ORDER BY CAST(g.ViewOrder AS INTEGER);

WITH child AS (SELECT m.MenuID, m.ParentID FROM smMenu m
                 JOIN smScreen s ON s.ScreenID = m.ScreenID
                 JOIN smUserPermission p ON p.FormName = s.FormName AND p.UserID = @UserID AND p.ReadPermission = 'Y'
                WHERE m.MenuLevel = '3')
SELECT m.MenuID, m.ParentID, m.Descr, m.ViewOrder
  FROM smMenu m
 WHERE m.MenuLevel = '2' AND m.MenuID IN (SELECT ParentID FROM child)
 ORDER BY m.ParentID, CAST(m.ViewOrder AS INTEGER);

SELECT m.MenuID, m.ParentID, m.Descr, m.ScreenID, s.FormName, s.NameSpace, m.ViewOrder
  FROM smMenu m
  JOIN smScreen s ON s.ScreenID = m.ScreenID
  JOIN smUserPermission p ON p.FormName = s.FormName AND p.UserID = @UserID AND p.ReadPermission = 'Y'
 WHERE m.MenuLevel = '3'
 ORDER BY m.ParentID, CAST(m.ViewOrder AS INTEGER);

SELECT e.SiteID, e.Gender, e.EmpCode, e.DepartmentID
  FROM smSysUser u JOIN hrEmployee e ON e.EmpCode = u.EmpCode
 WHERE u.UserID = @UserID;
