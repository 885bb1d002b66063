-- Stands in for the query HR_191: the stored file of one company document (@DocumentFileNo).
SELECT DocumentFileNo, Descr, FilePath, RegDate
  FROM hrDocumentFile
 WHERE DocumentFileNo = @DocumentFileNo;
