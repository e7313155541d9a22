CREATE TABLE IF NOT EXISTS REST_ENVIRONMENTS (
    EnvironmentId INTEGER PRIMARY KEY,
    Name nvarchar,
    AuthenticationMode int NOT NULL,
    DossierServerURL nvarchar,
    EncryptedPassword nvarchar,
    IServerName nvarchar,
    Port int NOT NULL,
    UserName nvarchar,
    DateCreated datetime NOT NULL,
    DateModified datetime NOT NULL
);
CREATE TABLE IF NOT EXISTS REST_PROJECTS (
    ProjectId nvarchar NOT NULL,
    EnvironmentId int NOT NULL,
    Name nvarchar NOT NULL,
    Description nvarchar,
    DateLastUpdated datetime NOT NULL,
    PRIMARY KEY (ProjectId, EnvironmentId),
    FOREIGN KEY (EnvironmentId) REFERENCES REST_ENVIRONMENTS (EnvironmentId) ON DELETE CASCADE
);
CREATE TABLE IF NOT EXISTS REST_OBJECTS (
    Id nvarchar NOT NULL,
    ProjectId nvarchar NOT NULL,
    EnvironmentId int NOT NULL,
    Name nvarchar,
    Abbreviation nvarchar,
    DateModified datetime NOT NULL,
    DateCreated datetime NOT NULL,
    Type int NOT NULL,
    Subtype int NOT NULL,
    Version nvarchar,
    Description nvarchar,
    ViewMedia int NOT NULL,
    CoverPageUrl nvarchar,
    EVRELORObjectDTO_AccessControl int NOT NULL,
    DateLastUpdated datetime NOT NULL,
    PRIMARY KEY (Id, ProjectId, EnvironmentId),
    FOREIGN KEY (ProjectId, EnvironmentId) REFERENCES REST_PROJECTS (ProjectId, EnvironmentId) ON DELETE CASCADE
);
CREATE TABLE IF NOT EXISTS REST_BINARY_DATA (
    Id nvarchar NOT NULL,
    ProjectId nvarchar NOT NULL,
    EnvironmentId int NOT NULL,
    BinaryData nvarchar,
    DateLastUpdated datetime NOT NULL,
    PRIMARY KEY (Id, ProjectId, EnvironmentId)
);
CREATE TABLE IF NOT EXISTS DB_SCHEMA_INFO (
    Version real NOT NULL
);
