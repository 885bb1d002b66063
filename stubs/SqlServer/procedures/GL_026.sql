-- Stands in for the query GL_026: the open posting period (PerPost) of company @CpnyID.
SELECT CpnyID, CpnyName, PerPost
  FROM glCompanySetup
 WHERE CpnyID = @CpnyID;
