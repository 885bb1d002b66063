-- Stands in for the query IS_149: per employee, which contract statuses they may set ('S' = allowed).
-- Answers the signed-in employee (@EmpCode, from <Permission> unless the input gives one).
SELECT EmpCode, IsH, IsR, IsA, IsB, IsK, IsL, IsF, IsE, IsM, IsN, IsJ, IsO, IsP, IsQ, IsW, IsT, IsV, IsD, IsC,
       IsG, IsS, IsX, IsY, IsZ, IsF1, IsF2, IsI
  FROM isStatusPermission
 WHERE COALESCE(@EmpCode, '') = '' OR EmpCode = @EmpCode;
