-- Stands in for the query Web_EmpMod: saves one part of an employee profile and answers the saved rows
-- of that part as the first result set. Input: <BusinessObject><ProfileType>..</ProfileType>
-- <LastUserName>..</LastUserName></BusinessObject> plus one <EmpDtl> (profile types Profile, Registry,
-- Account, EmergencyContact) or rows <FamilyMember>, <Education>, <ExperienceHistory>, <LanguageSkill>,
-- <Skill>. Only the statements of the part that was sent run (x_<Element> tables).
-- Rows: an empty/missing <...ID> inserts a new row, a known ID updates it, <RowStatus>D</RowStatus>
-- deletes it. EmpCode: the row's own, else the first <EmpCode> of the input (the signed-in user's
-- from <Permission> when the rows carry none). Missing fields keep their stored value.

-- ===== EmpDtl =====
UPDATE hrEmployee SET
  EmpLName = COALESCE(NULLIF(x_EmpDtl.EmpLName, ''), hrEmployee.EmpLName),
  EmpFName = COALESCE(NULLIF(x_EmpDtl.EmpFName, ''), hrEmployee.EmpFName),
  LastName1 = COALESCE(NULLIF(x_EmpDtl.LastName1, ''), hrEmployee.LastName1),
  FirstName1 = COALESCE(NULLIF(x_EmpDtl.FirstName1, ''), hrEmployee.FirstName1),
  Gender = COALESCE(NULLIF(x_EmpDtl.Gender, ''), hrEmployee.Gender),
  BirthDate = COALESCE(NULLIF(x_EmpDtl.BirthDate, ''), hrEmployee.BirthDate),
  Phone = COALESCE(NULLIF(x_EmpDtl.Phone, ''), hrEmployee.Phone),
  Email = COALESCE(NULLIF(x_EmpDtl.Email, ''), hrEmployee.Email),
  Addr1 = COALESCE(NULLIF(x_EmpDtl.Addr1, ''), hrEmployee.Addr1),
  HireDate = COALESCE(NULLIF(x_EmpDtl.HireDate, ''), hrEmployee.HireDate),
  RegistryNumber = COALESCE(NULLIF(x_EmpDtl.RegistryNumber, ''), hrEmployee.RegistryNumber),
  CountryID = COALESCE(NULLIF(x_EmpDtl.CountryID, ''), hrEmployee.CountryID),
  BirthAimagID = COALESCE(NULLIF(x_EmpDtl.BirthAimagID, ''), hrEmployee.BirthAimagID),
  BirthSoumID = COALESCE(NULLIF(x_EmpDtl.BirthSoumID, ''), hrEmployee.BirthSoumID),
  BirthPlace = COALESCE(NULLIF(x_EmpDtl.BirthPlace, ''), hrEmployee.BirthPlace),
  NationalityID = COALESCE(NULLIF(x_EmpDtl.NationalityID, ''), hrEmployee.NationalityID),
  IsMarried = COALESCE(NULLIF(x_EmpDtl.IsMarried, ''), hrEmployee.IsMarried),
  BankName = COALESCE(NULLIF(x_EmpDtl.BankName, ''), hrEmployee.BankName),
  CardNumber = COALESCE(NULLIF(x_EmpDtl.CardNumber, ''), hrEmployee.CardNumber),
  NDSHTypeID = COALESCE(NULLIF(x_EmpDtl.NDSHTypeID, ''), hrEmployee.NDSHTypeID),
  NDDNumber = COALESCE(NULLIF(x_EmpDtl.NDDNumber, ''), hrEmployee.NDDNumber),
  EMDNumber = COALESCE(NULLIF(x_EmpDtl.EMDNumber, ''), hrEmployee.EMDNumber),
  EmergencyContact = COALESCE(NULLIF(x_EmpDtl.EmergencyContact, ''), hrEmployee.EmergencyContact),
  LastUserName = COALESCE(@LastUserName, hrEmployee.LastUserName)
FROM x_EmpDtl
WHERE hrEmployee.EmpCode = COALESCE(NULLIF(x_EmpDtl.EmpCode, ''), @EmpCode);

SELECT e.EmpCode, e.EmpLName, e.EmpFName, e.LastName1, e.FirstName1, e.Gender, e.BirthDate, e.Phone, e.Email, e.Addr1,
       e.HireDate, e.DepartmentID, e.PosTypeID, e.SiteID, e.Status, e.RegistryNumber, e.CountryID, e.BirthAimagID,
       e.BirthSoumID, e.BirthPlace, e.NationalityID, e.IsMarried, e.BankName, e.CardNumber, e.NDSHTypeID, e.NDDNumber,
       e.EMDNumber, e.EmergencyContact, e.LastUserName
  FROM hrEmployee e
 WHERE e.EmpCode IN (SELECT COALESCE(NULLIF(x_EmpDtl.EmpCode, ''), @EmpCode) FROM x_EmpDtl);

-- ===== FamilyMember =====
DELETE FROM hrFamilyMember WHERE FamilyMemberID IN
  (SELECT x_FamilyMember.FamilyMemberID FROM x_FamilyMember WHERE x_FamilyMember.RowStatus = 'D');

UPDATE hrFamilyMember SET
  RelationID = COALESCE(NULLIF(x_FamilyMember.RelationID, ''), hrFamilyMember.RelationID),
  LastName = COALESCE(NULLIF(x_FamilyMember.LastName, ''), hrFamilyMember.LastName),
  FirstName = COALESCE(NULLIF(x_FamilyMember.FirstName, ''), hrFamilyMember.FirstName),
  BirthDate = COALESCE(NULLIF(x_FamilyMember.BirthDate, ''), hrFamilyMember.BirthDate),
  Gender = COALESCE(NULLIF(x_FamilyMember.Gender, ''), hrFamilyMember.Gender),
  PhoneNumber = COALESCE(NULLIF(x_FamilyMember.PhoneNumber, ''), hrFamilyMember.PhoneNumber),
  CurrentJob = COALESCE(NULLIF(x_FamilyMember.CurrentJob, ''), hrFamilyMember.CurrentJob)
FROM x_FamilyMember
WHERE hrFamilyMember.FamilyMemberID = x_FamilyMember.FamilyMemberID AND COALESCE(x_FamilyMember.RowStatus, '') <> 'D';

INSERT INTO hrFamilyMember (FamilyMemberID, EmpCode, RelationID, LastName, FirstName, BirthDate, Gender, PhoneNumber, CurrentJob)
SELECT (SELECT COALESCE(MAX(CAST(FamilyMemberID AS INTEGER)), 0) FROM hrFamilyMember) + ROW_NUMBER() OVER (),
       COALESCE(NULLIF(x_FamilyMember.EmpCode, ''), @EmpCode), x_FamilyMember.RelationID, x_FamilyMember.LastName,
       x_FamilyMember.FirstName, x_FamilyMember.BirthDate, x_FamilyMember.Gender, x_FamilyMember.PhoneNumber,
       x_FamilyMember.CurrentJob
  FROM x_FamilyMember
 WHERE COALESCE(x_FamilyMember.FamilyMemberID, '') = '' AND COALESCE(x_FamilyMember.RowStatus, '') <> 'D';

SELECT FamilyMemberID, EmpCode, RelationID, LastName, FirstName, BirthDate, Gender, PhoneNumber, CurrentJob
  FROM hrFamilyMember
 WHERE EmpCode IN (SELECT COALESCE(NULLIF(x_FamilyMember.EmpCode, ''), @EmpCode) FROM x_FamilyMember)
 ORDER BY CAST(FamilyMemberID AS INTEGER);

-- ===== Education =====
DELETE FROM hrEducation WHERE EducationID IN
  (SELECT x_Education.EducationID FROM x_Education WHERE x_Education.RowStatus = 'D');

UPDATE hrEducation SET
  FromYear = COALESCE(NULLIF(x_Education.FromYear, ''), hrEducation.FromYear),
  ToYear = COALESCE(NULLIF(x_Education.ToYear, ''), hrEducation.ToYear),
  DegreeID = COALESCE(NULLIF(x_Education.DegreeID, ''), hrEducation.DegreeID),
  ProfessionID = COALESCE(NULLIF(x_Education.ProfessionID, ''), hrEducation.ProfessionID),
  CertificateNo = COALESCE(NULLIF(x_Education.CertificateNo, ''), hrEducation.CertificateNo),
  SchoolName = COALESCE(NULLIF(x_Education.SchoolName, ''), hrEducation.SchoolName)
FROM x_Education
WHERE hrEducation.EducationID = x_Education.EducationID AND COALESCE(x_Education.RowStatus, '') <> 'D';

INSERT INTO hrEducation (EducationID, EmpCode, FromYear, ToYear, DegreeID, ProfessionID, CertificateNo, SchoolName)
SELECT (SELECT COALESCE(MAX(CAST(EducationID AS INTEGER)), 0) FROM hrEducation) + ROW_NUMBER() OVER (),
       COALESCE(NULLIF(x_Education.EmpCode, ''), @EmpCode), x_Education.FromYear, x_Education.ToYear,
       x_Education.DegreeID, x_Education.ProfessionID, x_Education.CertificateNo, x_Education.SchoolName
  FROM x_Education
 WHERE COALESCE(x_Education.EducationID, '') = '' AND COALESCE(x_Education.RowStatus, '') <> 'D';

SELECT EducationID, EmpCode, FromYear, ToYear, DegreeID, ProfessionID, CertificateNo, SchoolName
  FROM hrEducation
 WHERE EmpCode IN (SELECT COALESCE(NULLIF(x_Education.EmpCode, ''), @EmpCode) FROM x_Education)
 ORDER BY FromYear;

-- ===== ExperienceHistory =====
DELETE FROM hrExperienceHistory WHERE ExperienceID IN
  (SELECT x_ExperienceHistory.ExperienceID FROM x_ExperienceHistory WHERE x_ExperienceHistory.RowStatus = 'D');

UPDATE hrExperienceHistory SET
  OrgName = COALESCE(NULLIF(x_ExperienceHistory.OrgName, ''), hrExperienceHistory.OrgName),
  PositionDesc = COALESCE(NULLIF(x_ExperienceHistory.PositionDesc, ''), hrExperienceHistory.PositionDesc),
  DateFrom = COALESCE(NULLIF(x_ExperienceHistory.DateFrom, ''), hrExperienceHistory.DateFrom),
  DateTo = COALESCE(NULLIF(x_ExperienceHistory.DateTo, ''), hrExperienceHistory.DateTo)
FROM x_ExperienceHistory
WHERE hrExperienceHistory.ExperienceID = x_ExperienceHistory.ExperienceID
  AND COALESCE(x_ExperienceHistory.RowStatus, '') <> 'D';

INSERT INTO hrExperienceHistory (ExperienceID, EmpCode, OrgName, PositionDesc, DateFrom, DateTo)
SELECT (SELECT COALESCE(MAX(CAST(ExperienceID AS INTEGER)), 0) FROM hrExperienceHistory) + ROW_NUMBER() OVER (),
       COALESCE(NULLIF(x_ExperienceHistory.EmpCode, ''), @EmpCode), x_ExperienceHistory.OrgName,
       x_ExperienceHistory.PositionDesc, x_ExperienceHistory.DateFrom, x_ExperienceHistory.DateTo
  FROM x_ExperienceHistory
 WHERE COALESCE(x_ExperienceHistory.ExperienceID, '') = '' AND COALESCE(x_ExperienceHistory.RowStatus, '') <> 'D';

SELECT ExperienceID, EmpCode, OrgName, PositionDesc, DateFrom, DateTo
  FROM hrExperienceHistory
 WHERE EmpCode IN (SELECT COALESCE(NULLIF(x_ExperienceHistory.EmpCode, ''), @EmpCode) FROM x_ExperienceHistory)
 ORDER BY DateFrom;

-- ===== LanguageSkill =====
DELETE FROM hrLanguageSkill WHERE LanguageSkillID IN
  (SELECT x_LanguageSkill.LanguageSkillID FROM x_LanguageSkill WHERE x_LanguageSkill.RowStatus = 'D');

UPDATE hrLanguageSkill SET
  LanguageID = COALESCE(NULLIF(x_LanguageSkill.LanguageID, ''), hrLanguageSkill.LanguageID),
  Listening = COALESCE(NULLIF(x_LanguageSkill.Listening, ''), hrLanguageSkill.Listening),
  Speaking = COALESCE(NULLIF(x_LanguageSkill.Speaking, ''), hrLanguageSkill.Speaking),
  Reading = COALESCE(NULLIF(x_LanguageSkill.Reading, ''), hrLanguageSkill.Reading),
  Writing = COALESCE(NULLIF(x_LanguageSkill.Writing, ''), hrLanguageSkill.Writing)
FROM x_LanguageSkill
WHERE hrLanguageSkill.LanguageSkillID = x_LanguageSkill.LanguageSkillID AND COALESCE(x_LanguageSkill.RowStatus, '') <> 'D';

INSERT INTO hrLanguageSkill (LanguageSkillID, EmpCode, LanguageID, Listening, Speaking, Reading, Writing)
SELECT (SELECT COALESCE(MAX(CAST(LanguageSkillID AS INTEGER)), 0) FROM hrLanguageSkill) + ROW_NUMBER() OVER (),
       COALESCE(NULLIF(x_LanguageSkill.EmpCode, ''), @EmpCode), x_LanguageSkill.LanguageID, x_LanguageSkill.Listening,
       x_LanguageSkill.Speaking, x_LanguageSkill.Reading, x_LanguageSkill.Writing
  FROM x_LanguageSkill
 WHERE COALESCE(x_LanguageSkill.LanguageSkillID, '') = '' AND COALESCE(x_LanguageSkill.RowStatus, '') <> 'D';

SELECT LanguageSkillID, EmpCode, LanguageID, Listening, Speaking, Reading, Writing
  FROM hrLanguageSkill
 WHERE EmpCode IN (SELECT COALESCE(NULLIF(x_LanguageSkill.EmpCode, ''), @EmpCode) FROM x_LanguageSkill)
 ORDER BY CAST(LanguageSkillID AS INTEGER);

-- ===== Skill =====
DELETE FROM hrSkill WHERE SkillID IN (SELECT x_Skill.SkillID FROM x_Skill WHERE x_Skill.RowStatus = 'D');

UPDATE hrSkill SET
  SkillTypeID = COALESCE(NULLIF(x_Skill.SkillTypeID, ''), hrSkill.SkillTypeID),
  LevelValue = COALESCE(NULLIF(x_Skill.LevelValue, ''), hrSkill.LevelValue),
  Note = COALESCE(NULLIF(x_Skill.Note, ''), hrSkill.Note)
FROM x_Skill
WHERE hrSkill.SkillID = x_Skill.SkillID AND COALESCE(x_Skill.RowStatus, '') <> 'D';

INSERT INTO hrSkill (SkillID, EmpCode, SkillTypeID, LevelValue, Note)
SELECT (SELECT COALESCE(MAX(CAST(SkillID AS INTEGER)), 0) FROM hrSkill) + ROW_NUMBER() OVER (),
       COALESCE(NULLIF(x_Skill.EmpCode, ''), @EmpCode), x_Skill.SkillTypeID, x_Skill.LevelValue, x_Skill.Note
  FROM x_Skill
 WHERE COALESCE(x_Skill.SkillID, '') = '' AND COALESCE(x_Skill.RowStatus, '') <> 'D';

SELECT SkillID, EmpCode, SkillTypeID, LevelValue, Note
  FROM hrSkill
 WHERE EmpCode IN (SELECT COALESCE(NULLIF(x_Skill.EmpCode, ''), @EmpCode) FROM x_Skill)
 ORDER BY CAST(SkillID AS INTEGER);
