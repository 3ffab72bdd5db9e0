-- RSVP database for MariaDB: tables, reference rows and the stored procedures that the library calls.
-- Loading it again drops and recreates everything.

DROP TABLE IF EXISTS RSVPSchNotificationLog, RSVPScheduleTemplate, RSVPScheduleGuest, RSVPScheduleOcc,
    RSVPSchedule, RSVPTemplateColumn, RSVPEventTemplate, OccGuestMaster, Occasions, UserEvents, Events,
    UserToken, Users;

CREATE TABLE Users (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    FirstName VARCHAR(100) NOT NULL,
    LastName VARCHAR(100) NOT NULL,
    Email VARCHAR(200) NOT NULL DEFAULT '',
    RSVP_Noti TINYINT NOT NULL DEFAULT 1 -- 1: the user wants RSVP notifications
);

CREATE TABLE UserToken (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    User_Id BIGINT NOT NULL REFERENCES Users (Id),
    User_Token VARCHAR(500) NOT NULL
);

CREATE TABLE Events (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    Event_Name VARCHAR(200) NOT NULL,
    Event_Date DATETIME NOT NULL,
    Event_Budget DECIMAL(12, 2) NOT NULL DEFAULT 0,
    Occassion_Name VARCHAR(200) NOT NULL DEFAULT '',
    Event_Image VARCHAR(500) NOT NULL DEFAULT ''
);

-- A user's membership of an event; its Id is the "guest id" of the library.
-- UserType_Id: 3 or 6 bride, 2 or 5 groom. Guest_Type: 1 or 2 the guest has the app.
CREATE TABLE UserEvents (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    User_Id BIGINT NOT NULL REFERENCES Users (Id),
    Event_Id BIGINT NOT NULL REFERENCES Events (Id),
    UserType_Id INT NOT NULL,
    Guest_Type INT NOT NULL DEFAULT 0
);

-- Occ_Date 1900-01-01 means no date, Occ_Time 00:00 no time.
CREATE TABLE Occasions (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    Event_Id BIGINT NOT NULL REFERENCES Events (Id),
    Occ_Name VARCHAR(200) NOT NULL,
    Occ_Date DATETIME NOT NULL DEFAULT '1900-01-01',
    Occ_Time DATETIME NOT NULL DEFAULT '1900-01-01',
    Venue_Id BIGINT NOT NULL DEFAULT 0,
    Venue_Name VARCHAR(200) NOT NULL DEFAULT ''
);

-- A guest's status and companion count at an occasion.
CREATE TABLE OccGuestMaster (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    Occ_Id BIGINT NOT NULL REFERENCES Occasions (Id),
    Guest_Id BIGINT NOT NULL REFERENCES UserEvents (Id),
    Guest_Status INT NOT NULL DEFAULT 0,
    Comp_Count INT NOT NULL DEFAULT 0,
    Parent_Id BIGINT NOT NULL DEFAULT 0,
    Created_By BIGINT NOT NULL DEFAULT 0,
    Created_On DATETIME NULL,
    UNIQUE (Occ_Id, Guest_Id)
);

-- Type 1: the message adds the guest's companions.
CREATE TABLE RSVPEventTemplate (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    Event_Id BIGINT NOT NULL REFERENCES Events (Id),
    RSVPTemplate TEXT NOT NULL,
    Created_By BIGINT NOT NULL DEFAULT 0,
    Flag INT NOT NULL DEFAULT 0,
    Type INT NOT NULL DEFAULT 0
);

CREATE TABLE RSVPTemplateColumn (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    Template_Column VARCHAR(100) NOT NULL
);

-- Schedule_Type: 1 daily, 2 duration, 3 send now. Status: 1 active, 0 replaced.
CREATE TABLE RSVPSchedule (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    Event_Id BIGINT NOT NULL REFERENCES Events (Id),
    Schedule_Type TINYINT NOT NULL,
    FromDate DATETIME NOT NULL,
    ToDate DATETIME NOT NULL,
    EndDate DATETIME NOT NULL,
    Sunday TINYINT NOT NULL,
    Monday TINYINT NOT NULL,
    Tuesday TINYINT NOT NULL,
    Wednesday TINYINT NOT NULL,
    Thursday TINYINT NOT NULL,
    Friday TINYINT NOT NULL,
    Saturday TINYINT NOT NULL,
    Occ_Guest_Flag TINYINT NOT NULL,
    SendMsg_Flag TINYINT NOT NULL,
    Guest_Type TINYINT NOT NULL,
    Created_By BIGINT NOT NULL,
    Created_On DATETIME NOT NULL,
    Modified_By BIGINT NULL,
    Modified_On DATETIME NULL,
    RSVPTime DATETIME NOT NULL,
    Parent_Id BIGINT NOT NULL DEFAULT 0,
    Status TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE RSVPScheduleOcc (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    RSVPSch_Id BIGINT NOT NULL REFERENCES RSVPSchedule (Id),
    Occ_Id BIGINT NOT NULL REFERENCES Occasions (Id)
);

CREATE TABLE RSVPScheduleGuest (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    RSVPSch_Id BIGINT NOT NULL REFERENCES RSVPSchedule (Id),
    Guest_Id BIGINT NOT NULL REFERENCES UserEvents (Id),
    Created_By BIGINT NOT NULL,
    Created_On DATETIME NOT NULL
);

CREATE TABLE RSVPScheduleTemplate (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    RSVPSch_Id BIGINT NOT NULL REFERENCES RSVPSchedule (Id),
    Template_Id BIGINT NOT NULL REFERENCES RSVPEventTemplate (Id)
);

CREATE TABLE RSVPSchNotificationLog (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    RSVPSch_Id BIGINT NOT NULL REFERENCES RSVPSchedule (Id),
    Sent_On DATETIME NOT NULL
);

-- The placeholders that the library replaces in a template.
INSERT INTO RSVPTemplateColumn (Template_Column) VALUES
    ('[[GuestName]]'), ('[[EventName]]'), ('[[EventDate]]'), ('[[BrideName]]'), ('[[GroomName]]');

DELIMITER //

-- Templates

CREATE OR REPLACE PROCEDURE spStoreRSVPEventTemp(EventId BIGINT, RSVPTemplate TEXT, CreatedBy BIGINT, Flag INT, Type INT)
BEGIN
    INSERT INTO RSVPEventTemplate (Event_Id, RSVPTemplate, Created_By, Flag, Type)
    VALUES (EventId, RSVPTemplate, CreatedBy, Flag, Type);
END //

CREATE OR REPLACE PROCEDURE spStoreRSVPEventTempId(EventId BIGINT, RSVPTemplate TEXT, CreatedBy BIGINT, Flag INT, Type INT)
BEGIN
    INSERT INTO RSVPEventTemplate (Event_Id, RSVPTemplate, Created_By, Flag, Type)
    VALUES (EventId, RSVPTemplate, CreatedBy, Flag, Type);
    SELECT LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE spGetRSVPEventTemp(EventId BIGINT, Flag INT)
BEGIN
    SELECT t.Id, t.RSVPTemplate FROM RSVPEventTemplate t
    WHERE t.Event_Id = EventId AND t.Flag = Flag ORDER BY t.Id;
END //

CREATE OR REPLACE PROCEDURE spUpdateRSVPEventTemp(EventTempId BIGINT, EventId BIGINT, RSVPTemplate TEXT)
BEGIN
    UPDATE RSVPEventTemplate t SET t.RSVPTemplate = RSVPTemplate
    WHERE t.Id = EventTempId AND t.Event_Id = EventId;
END //

CREATE OR REPLACE PROCEDURE spGetRSVPTemplateColumn()
BEGIN
    SELECT Id, Template_Column FROM RSVPTemplateColumn ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE spGetRSVPTempType(Id BIGINT)
BEGIN
    SELECT t.Type FROM RSVPEventTemplate t WHERE t.Id = Id;
END //

-- How many active schedules use the template.
CREATE OR REPLACE PROCEDURE spGetTempCount(TempId BIGINT)
BEGIN
    SELECT COUNT(*) FROM RSVPScheduleTemplate st JOIN RSVPSchedule s ON s.Id = st.RSVPSch_Id
    WHERE st.Template_Id = TempId AND s.Status = 1;
END //

CREATE OR REPLACE PROCEDURE spUpdateTempId(TempId BIGINT, RSVPSchId BIGINT)
BEGIN
    UPDATE RSVPScheduleTemplate SET Template_Id = TempId WHERE RSVPSch_Id = RSVPSchId;
END //

CREATE OR REPLACE PROCEDURE spRSVPSchTemplate(RSVPSchId BIGINT, TemplateId BIGINT)
BEGIN
    INSERT INTO RSVPScheduleTemplate (RSVPSch_Id, Template_Id) VALUES (RSVPSchId, TemplateId);
END //

CREATE OR REPLACE PROCEDURE spGetSelectedRSVPTemp(RSVPSchId BIGINT)
BEGIN
    SELECT st.Template_Id, t.RSVPTemplate, t.Type
    FROM RSVPScheduleTemplate st JOIN RSVPEventTemplate t ON t.Id = st.Template_Id
    WHERE st.RSVPSch_Id = RSVPSchId;
END //

-- Schedules

CREATE OR REPLACE PROCEDURE spStoreRSVPScheduleId(EventId BIGINT, ScheduleType TINYINT, FromDate DATETIME,
    ToDate DATETIME, EndDate DATETIME, Sunday TINYINT, Monday TINYINT, Tuesday TINYINT, Wednesday TINYINT,
    Thursday TINYINT, Friday TINYINT, Saturday TINYINT, OccGuestFlag TINYINT, SendMsgFlag TINYINT,
    GuestType TINYINT, CreatedBy BIGINT, CreatedOn DATETIME, ScheduleTime DATETIME, ParentId BIGINT)
BEGIN
    INSERT INTO RSVPSchedule (Event_Id, Schedule_Type, FromDate, ToDate, EndDate, Sunday, Monday, Tuesday,
        Wednesday, Thursday, Friday, Saturday, Occ_Guest_Flag, SendMsg_Flag, Guest_Type, Created_By, Created_On,
        RSVPTime, Parent_Id, Status)
    VALUES (EventId, ScheduleType, FromDate, ToDate, EndDate, Sunday, Monday, Tuesday, Wednesday, Thursday,
        Friday, Saturday, OccGuestFlag, SendMsgFlag, GuestType, CreatedBy, CreatedOn, ScheduleTime, ParentId, 1);
    SELECT LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE spUpdateRSVPScheduleDetails(EventId BIGINT, ScheduleType TINYINT, FromDate DATETIME,
    ToDate DATETIME, EndDate DATETIME, Sunday TINYINT, Monday TINYINT, Tuesday TINYINT, Wednesday TINYINT,
    Thursday TINYINT, Friday TINYINT, Saturday TINYINT, OccGuestFlag TINYINT, SendMsgFlag TINYINT,
    GuestType TINYINT, CreatedBy BIGINT, CreatedOn DATETIME, ScheduleTime DATETIME, ParentId BIGINT,
    RSVPSchId BIGINT)
BEGIN
    UPDATE RSVPSchedule s SET s.Schedule_Type = ScheduleType, s.FromDate = FromDate, s.ToDate = ToDate,
        s.EndDate = EndDate, s.Sunday = Sunday, s.Monday = Monday, s.Tuesday = Tuesday, s.Wednesday = Wednesday,
        s.Thursday = Thursday, s.Friday = Friday, s.Saturday = Saturday, s.Occ_Guest_Flag = OccGuestFlag,
        s.SendMsg_Flag = SendMsgFlag, s.Guest_Type = GuestType, s.Modified_By = CreatedBy,
        s.Modified_On = CreatedOn, s.RSVPTime = ScheduleTime
    WHERE s.Id = RSVPSchId AND s.Event_Id = EventId;
END //

CREATE OR REPLACE PROCEDURE spUpdateRSVPSchduleStatus(RSVPSchId BIGINT)
BEGIN
    UPDATE RSVPSchedule SET Status = 0 WHERE Id = RSVPSchId;
END //

CREATE OR REPLACE PROCEDURE spGetRSVPSchedule(EventId BIGINT)
BEGIN
    SELECT s.Id, s.Schedule_Type, s.FromDate, s.ToDate, s.Sunday, s.Monday, s.Tuesday, s.Wednesday, s.Thursday,
        s.Friday, s.Saturday, s.Occ_Guest_Flag, s.SendMsg_Flag, s.Guest_Type, s.RSVPTime
    FROM RSVPSchedule s WHERE s.Event_Id = EventId AND s.Status = 1 ORDER BY s.Id;
END //

CREATE OR REPLACE PROCEDURE spGetRSVPScheduleById(RSVPSchId BIGINT)
BEGIN
    SELECT s.Id, s.Schedule_Type, s.FromDate, s.ToDate, s.Sunday, s.Monday, s.Tuesday, s.Wednesday, s.Thursday,
        s.Friday, s.Saturday, s.Occ_Guest_Flag, s.SendMsg_Flag, s.Guest_Type, s.RSVPTime
    FROM RSVPSchedule s WHERE s.Id = RSVPSchId;
END //

CREATE OR REPLACE PROCEDURE spStoreRSVPSchduleOcc(RSVPSchId BIGINT, OccId BIGINT)
BEGIN
    INSERT INTO RSVPScheduleOcc (RSVPSch_Id, Occ_Id) VALUES (RSVPSchId, OccId);
END //

CREATE OR REPLACE PROCEDURE spStoreRSVPScheduleGuest(RSVPSchId BIGINT, GuestId BIGINT, CBY BIGINT, CON DATETIME)
BEGIN
    INSERT INTO RSVPScheduleGuest (RSVPSch_Id, Guest_Id, Created_By, Created_On) VALUES (RSVPSchId, GuestId, CBY, CON);
END //

CREATE OR REPLACE PROCEDURE spDeleteRSVPSchduleOccAll(RSVPSchId BIGINT)
BEGIN
    DELETE FROM RSVPScheduleOcc WHERE RSVPSch_Id = RSVPSchId;
END //

CREATE OR REPLACE PROCEDURE spDeleteRSVPSchduleGuestAll(RSVPSchId BIGINT)
BEGIN
    DELETE FROM RSVPScheduleGuest WHERE RSVPSch_Id = RSVPSchId;
END //

CREATE OR REPLACE PROCEDURE spGetRSVPScheduleOcc(RSVPSchId BIGINT, EventId BIGINT)
BEGIN
    SELECT o.Id AS Occ_Id, o.Occ_Name FROM RSVPScheduleOcc so JOIN Occasions o ON o.Id = so.Occ_Id
    WHERE so.RSVPSch_Id = RSVPSchId AND o.Event_Id = EventId ORDER BY so.Id;
END //

CREATE OR REPLACE PROCEDURE spGetRSVPSchGuest(RSVPSchId BIGINT, EventId BIGINT)
BEGIN
    SELECT g.Guest_Id FROM RSVPScheduleGuest g JOIN UserEvents ue ON ue.Id = g.Guest_Id
    WHERE g.RSVPSch_Id = RSVPSchId AND ue.Event_Id = EventId ORDER BY g.Id;
END //

-- Notification log

CREATE OR REPLACE PROCEDURE spStoreRSVPSchNotificationLog(RSVPSchId BIGINT)
BEGIN
    INSERT INTO RSVPSchNotificationLog (RSVPSch_Id, Sent_On) VALUES (RSVPSchId, NOW());
END //

CREATE OR REPLACE PROCEDURE spCheckRSVPSchNotificationLog(RSVPSchId BIGINT, RSVPDay INT, RSVPMonth INT, RSVPYear INT)
BEGIN
    SELECT Id FROM RSVPSchNotificationLog WHERE RSVPSch_Id = RSVPSchId
        AND DAY(Sent_On) = RSVPDay AND MONTH(Sent_On) = RSVPMonth AND YEAR(Sent_On) = RSVPYear;
END //

CREATE OR REPLACE PROCEDURE spCheckRSVPSchNotification(RSVPSchId BIGINT)
BEGIN
    SELECT COUNT(*) FROM RSVPSchNotificationLog WHERE RSVPSch_Id = RSVPSchId;
END //

CREATE OR REPLACE PROCEDURE spGetTRSVPSchdSendTime(ScheduleId BIGINT)
BEGIN
    SELECT COALESCE(MAX(Sent_On), CAST('1900-01-01' AS DATETIME)) FROM RSVPSchNotificationLog
    WHERE RSVPSch_Id = ScheduleId;
END //

CREATE OR REPLACE PROCEDURE spGetTemplateDetByGuestId(GuestId BIGINT, EventId BIGINT)
BEGIN
    SELECT s.Id, s.Schedule_Type, l.Sent_On AS RSVPSend_Date
    FROM RSVPSchNotificationLog l
        JOIN RSVPSchedule s ON s.Id = l.RSVPSch_Id
        JOIN RSVPScheduleGuest g ON g.RSVPSch_Id = s.Id
    WHERE s.Event_Id = EventId AND g.Guest_Id = GuestId ORDER BY l.Sent_On, l.Id;
END //

-- Event, people and occasions

CREATE OR REPLACE PROCEDURE spGetWeddingInfo(EventId BIGINT)
BEGIN
    SELECT Id, Event_Name, Event_Date, Event_Budget, Occassion_Name FROM Events WHERE Id = EventId;
END //

CREATE OR REPLACE PROCEDURE spGetEventBrideGroom(EventId BIGINT)
BEGIN
    SELECT u.Id AS User_Id, u.FirstName, u.LastName, ue.UserType_Id
    FROM UserEvents ue JOIN Users u ON u.Id = ue.User_Id WHERE ue.Event_Id = EventId ORDER BY ue.Id;
END //

-- UserId is the guest id (UserEvents.Id).
CREATE OR REPLACE PROCEDURE spGetEventUserName(UserId BIGINT, EventId BIGINT)
BEGIN
    SELECT u.Id AS User_Id, u.FirstName, u.LastName
    FROM UserEvents ue JOIN Users u ON u.Id = ue.User_Id WHERE ue.Id = UserId AND ue.Event_Id = EventId;
END //

CREATE OR REPLACE PROCEDURE spGetUserEventsIdFoRole(UserId BIGINT, EventId BIGINT)
BEGIN
    SELECT Id FROM UserEvents WHERE User_Id = UserId AND Event_Id = EventId;
END //

CREATE OR REPLACE PROCEDURE spGetUserIdAndType(UserEventsId BIGINT)
BEGIN
    SELECT User_Id AS Guest_Id, Guest_Type FROM UserEvents WHERE Id = UserEventsId;
END //

CREATE OR REPLACE PROCEDURE spGetUserToken(UserIds TEXT)
BEGIN
    SELECT User_Id, User_Token FROM UserToken WHERE FIND_IN_SET(User_Id, UserIds) ORDER BY Id;
END //

-- UserId is the guest id (UserEvents.Id).
CREATE OR REPLACE PROCEDURE spCheckUserRSVPNoti(UserId BIGINT)
BEGIN
    SELECT u.RSVP_Noti FROM UserEvents ue JOIN Users u ON u.Id = ue.User_Id WHERE ue.Id = UserId;
END //

CREATE OR REPLACE PROCEDURE spGetOccAllDetails(OccId BIGINT, EventId BIGINT)
BEGIN
    SELECT o.Id, o.Occ_Name, o.Occ_Date, o.Occ_Time, o.Venue_Id, o.Venue_Name, e.Event_Image
    FROM Occasions o JOIN Events e ON e.Id = o.Event_Id WHERE o.Id = OccId AND o.Event_Id = EventId;
END //

CREATE OR REPLACE PROCEDURE spGetOccName(OccId BIGINT)
BEGIN
    SELECT Occ_Name FROM Occasions WHERE Id = OccId;
END //

-- UserId is the guest id (UserEvents.Id).
CREATE OR REPLACE PROCEDURE spGetGuestOccStatus(UserId BIGINT, OccId BIGINT)
BEGIN
    SELECT Guest_Status FROM OccGuestMaster WHERE Occ_Id = OccId AND Guest_Id = UserId;
END //

CREATE OR REPLACE PROCEDURE spGetGuestCompCount(UserId BIGINT, OccId BIGINT)
BEGIN
    SELECT Comp_Count FROM OccGuestMaster WHERE Occ_Id = OccId AND Guest_Id = UserId;
END //

CREATE OR REPLACE PROCEDURE spStoreOccGuestMaster(OccId BIGINT, UserId BIGINT, GuestStatus INT, CompCount INT,
    ParentId BIGINT, CreatedBy BIGINT, CreatedOn DATETIME)
BEGIN
    INSERT INTO OccGuestMaster (Occ_Id, Guest_Id, Guest_Status, Comp_Count, Parent_Id, Created_By, Created_On)
    VALUES (OccId, UserId, GuestStatus, CompCount, ParentId, CreatedBy, CreatedOn)
    ON DUPLICATE KEY UPDATE Guest_Status = GuestStatus, Comp_Count = CompCount, Parent_Id = ParentId,
        Created_By = CreatedBy, Created_On = CreatedOn;
END //

-- Guests

CREATE OR REPLACE PROCEDURE spGetGuestEmail(GuestIds TEXT, EventId BIGINT)
BEGIN
    SELECT u.FirstName, u.LastName, u.Email FROM UserEvents ue JOIN Users u ON u.Id = ue.User_Id
    WHERE FIND_IN_SET(ue.Id, GuestIds) AND ue.Event_Id = EventId ORDER BY ue.Id;
END //

-- The event's guests at the occasions OccIds with their status and whether they are on schedule RSVPSchId.
-- InvStatus 0: every status; ReminderFlag 1: only the guests on the schedule; the user UserId is left out.
CREATE OR REPLACE PROCEDURE spGetOccGuestStatusRSVP(EventId BIGINT, OccIds TEXT, InvStatus INT, RSVPSchId BIGINT,
    UserId BIGINT, ReminderFlag INT)
BEGIN
    SELECT ue.Id AS Guest_Id, u.FirstName, u.LastName, o.Id AS Occ_Id, o.Occ_Name, m.Guest_Status,
        EXISTS (SELECT 1 FROM RSVPScheduleGuest g WHERE g.RSVPSch_Id = RSVPSchId AND g.Guest_Id = ue.Id) AS On_Schedule
    FROM OccGuestMaster m
        JOIN Occasions o ON o.Id = m.Occ_Id
        JOIN UserEvents ue ON ue.Id = m.Guest_Id
        JOIN Users u ON u.Id = ue.User_Id
    WHERE o.Event_Id = EventId AND FIND_IN_SET(o.Id, OccIds) AND ue.User_Id <> UserId
        AND (InvStatus = 0 OR m.Guest_Status = InvStatus)
    HAVING ReminderFlag <> 1 OR On_Schedule = 1
    ORDER BY o.Id, ue.Id;
END //

DELIMITER ;
