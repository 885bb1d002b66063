-- Stands in for the procedure uspis_SEL_isGZDType: travel insurance (GZD) rates, optionally of one
-- @CountryType, and the company's setup row (GZInsurance = the travel product of @CpnyID).
SELECT CountryType, Period, Individual1, Family1, Individual2, Family2, Student, [Limit]
  FROM isGZDType
 WHERE COALESCE(@CountryType, '') = '' OR CountryType = @CountryType
 ORDER BY CountryType, CAST(Period AS INTEGER);

SELECT CpnyID, GZInsurance
  FROM isSetup
 WHERE CpnyID = COALESCE(NULLIF(@CpnyID, ''), 'BODI');
