-- Stands in for PR_GET_CalcList_MobileService: the payroll row of @EmpCode for @SheetYear/@SheetMonth (one column per
-- field), then the fields of property @CustomizePropertyID (FieldName, Descr, ViewOrder, FormulaDisplay).
SELECT EmpCode, DepartmentID, SheetYear, SheetMonth, WorkDay, WorkedDay, BaseSalary, CalcSalary, Bonus, SocialInsurance,
 IncomeTax, NetSalary
FROM prCalc
WHERE EmpCode = @EmpCode AND SheetYear = @SheetYear AND SheetMonth = @SheetMonth
  AND (COALESCE(@DepartmentID, '') = '' OR DepartmentID = @DepartmentID);
SELECT FieldName, Descr, ViewOrder, FormulaDisplay FROM prCalcField
WHERE CustomizePropertyID = @CustomizePropertyID ORDER BY CAST(ViewOrder AS INTEGER);
