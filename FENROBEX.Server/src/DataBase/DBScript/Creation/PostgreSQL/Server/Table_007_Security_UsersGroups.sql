-- Which user is in which group (InsertUserGroups writes UserID, GroupID in this order).
CREATE TABLE Security_UsersGroups (
    UserID TEXT NOT NULL,
    GroupID TEXT NOT NULL,
    PRIMARY KEY (UserID, GroupID)
);
GO
