-- Stands in for the query Web_EmpProfile: the profile of employee @EmpCode in six result sets:
-- EmpDtl, FamilyMember, Education, ExperienceHistory, LanguageSkill, Skill.
SELECT e.EmpCode, e.EmpLName, e.EmpFName, e.LastName1, e.FirstName1, e.Gender, e.BirthDate, e.Phone, e.Email, e.Addr1,
       e.HireDate, e.DepartmentID, d.Descr AS DepartmentName, e.PosTypeID, t.Descr AS PosTypeName, e.SiteID, e.Status,
       e.RegistryNumber, e.CountryID, e.BirthAimagID, e.BirthSoumID, e.BirthPlace, e.NationalityID, e.IsMarried,
       e.BankName, e.CardNumber, e.NDSHTypeID, e.NDDNumber, e.EMDNumber, e.EmergencyContact, e.LastUserName
  FROM hrEmployee e
  LEFT JOIN hrDepartment d ON d.DepartmentID = e.DepartmentID
  LEFT JOIN hrPosType t ON t.PosTypeID = e.PosTypeID
 WHERE e.EmpCode = @EmpCode;

SELECT FamilyMemberID, EmpCode, RelationID, LastName, FirstName, BirthDate, Gender, PhoneNumber, CurrentJob
  FROM hrFamilyMember WHERE EmpCode = @EmpCode ORDER BY CAST(FamilyMemberID AS INTEGER);

SELECT EducationID, EmpCode, FromYear, ToYear, DegreeID, ProfessionID, CertificateNo, SchoolName
  FROM hrEducation WHERE EmpCode = @EmpCode ORDER BY FromYear;

SELECT ExperienceID, EmpCode, OrgName, PositionDesc, DateFrom, DateTo
  FROM hrExperienceHistory WHERE EmpCode = @EmpCode ORDER BY DateFrom;

SELECT LanguageSkillID, EmpCode, LanguageID, Listening, Speaking, Reading, Writing
  FROM hrLanguageSkill WHERE EmpCode = @EmpCode ORDER BY CAST(LanguageSkillID AS INTEGER);

SELECT SkillID, EmpCode, SkillTypeID, LevelValue, Note
  FROM hrSkill WHERE EmpCode = @EmpCode ORDER BY CAST(SkillID AS INTEGER);
