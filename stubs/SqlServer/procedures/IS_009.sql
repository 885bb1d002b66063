-- Stands in for the query IS_009: agents and brokers of the company @CpnyID, or the one @AgentID when
-- given (an empty AgentID finds none).
SELECT AgentID, AgentFName, AgentLName, AgentType, Phone
  FROM isAgent
 WHERE CpnyID = COALESCE(NULLIF(@CpnyID, ''), CpnyID)
   AND (@AgentID IS NULL OR AgentID = @AgentID)
 ORDER BY AgentID;
