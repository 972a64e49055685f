-- The pending notices in Data/backup.db that DiagnoserMessages (020) shows and then deletes.
-- DiagnoserMessages reads ProcessMessageTypes by position: ProcessId first, IsSingle second.
CREATE TABLE IF NOT EXISTS ProcessMessageTypes (
    ProcessId INTEGER NOT NULL,
    IsSingle INTEGER NOT NULL
);

-- MessageType: 0 OK, 1 ERROR, 2 WARNING, 3 INFO. TimeToShow: seconds on screen.
-- IsSingle: the kind of process that shows it (1 single, 0 multiple).
CREATE TABLE IF NOT EXISTS Messages (
    MessageID INTEGER PRIMARY KEY AUTOINCREMENT,
    Message TEXT NOT NULL,
    MessageType INTEGER NOT NULL,
    TimeToShow INTEGER NOT NULL,
    IsActive INTEGER NOT NULL DEFAULT 1,
    IsSingle INTEGER NOT NULL DEFAULT 1
);

-- The popup's own entry (process 1, single notices).
INSERT INTO ProcessMessageTypes (ProcessId, IsSingle)
SELECT 1, 1 WHERE NOT EXISTS (SELECT 1 FROM ProcessMessageTypes WHERE ProcessId = 1);
