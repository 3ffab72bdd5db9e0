-- A small sample event for the example and the tests: event 1 with a bride, a groom and three guests,
-- two occasions and one template. Guest ids are UserEvents ids: 3 Alice (app, notifications on),
-- 4 Bob (app, notifications off), 5 Carol (no app).

INSERT INTO Users (Id, FirstName, LastName, Email, RSVP_Noti) VALUES
    (1, 'Priya', 'Sharma', 'priya@example.com', 1),
    (2, 'Rahul', 'Mehta', 'rahul@example.com', 1),
    (3, 'Alice', 'Brown', 'alice@example.com', 1),
    (4, 'Bob', 'Green', 'bob@example.com', 0),
    (5, 'Carol', 'White', 'carol@example.com', 1);

INSERT INTO UserToken (User_Id, User_Token) VALUES (3, 'token-alice'), (4, 'token-bob');

INSERT INTO Events (Id, Event_Name, Event_Date, Event_Budget, Occassion_Name, Event_Image) VALUES
    (1, 'Priya and Rahul''s Wedding', '2027-06-12', 25000, 'Wedding', 'wedding.jpg');

INSERT INTO UserEvents (Id, User_Id, Event_Id, UserType_Id, Guest_Type) VALUES
    (1, 1, 1, 3, 0),
    (2, 2, 1, 2, 0),
    (3, 3, 1, 4, 1),
    (4, 4, 1, 4, 2),
    (5, 5, 1, 4, 0);

INSERT INTO Occasions (Id, Event_Id, Occ_Name, Occ_Date, Occ_Time, Venue_Id, Venue_Name) VALUES
    (1, 1, 'Ceremony', '2027-06-12', '1900-01-01 17:30', 1, 'Rose Garden'),
    (2, 1, 'Reception', '1900-01-01', '1900-01-01', 0, '');

-- Guest_Status 0 invited, 3 accepted, 5 not invited.
INSERT INTO OccGuestMaster (Occ_Id, Guest_Id, Guest_Status, Comp_Count) VALUES
    (1, 3, 0, 2), (1, 4, 3, 1), (1, 5, 5, 0),
    (2, 3, 0, 0), (2, 4, 0, 0), (2, 5, 0, 0);

INSERT INTO RSVPEventTemplate (Id, Event_Id, RSVPTemplate, Created_By, Flag, Type) VALUES
    (1, 1, 'Dear [[GuestName]], [[BrideName]] and [[GroomName]] invite you to [[EventName]] on [[EventDate]]', 1, 1, 1);
