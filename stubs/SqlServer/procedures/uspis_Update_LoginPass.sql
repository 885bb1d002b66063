-- Stands in for the procedure uspis_Update_LoginPass: sets the password hash (@loginPassNew) of the
-- user of employee @EmpCode and answers that user.
UPDATE smSysUser SET LoginPass = @loginPassNew
 WHERE EmpCode = @EmpCode AND COALESCE(@loginPassNew, '') <> '';
SELECT UserID, UserName, EmpCode
  FROM smSysUser
 WHERE EmpCode = @EmpCode;
