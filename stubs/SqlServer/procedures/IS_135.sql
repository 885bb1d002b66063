-- Stands in for the query IS_135: the folder of case pictures configured for company @CpnyID.
SELECT CpnyID, CasePicsPath
  FROM isSetup
 WHERE CpnyID = COALESCE(NULLIF(@CpnyID, ''), 'BODI');
