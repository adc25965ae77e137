CREATE TABLE [Patient] ([unique id] INTEGER PRIMARY KEY AUTOINCREMENT, [Last name] TEXT, [First name] TEXT, [other names] TEXT, [Address 1] TEXT, [Address 2] TEXT, [City] TEXT, [Zip] TEXT, [Country] TEXT, [sex] TEXT, [Phone] TEXT, [Cell/Mobile] TEXT, [Email] TEXT, [Notes] TEXT, [Date of birth] TEXT, [Occupation] varchar(50), [SSID] varchar(20), [Diagnosis1] TEXT, [Diagnosis2] TEXT, [Diagnosis3] TEXT);
CREATE TABLE [Consultation] ([unique id] INTEGER PRIMARY KEY AUTOINCREMENT, [Date] TEXT, [Time] TEXT, [other rx] TEXT, [Fee] TEXT, [Image] TEXT, [Height] TEXT, [Weight] TEXT, [blood pressure] TEXT, [setting] TEXT, [Rx Prescribed] TEXT, [Potency] TEXT, [Frequency] TEXT, [Wellbeing] TEXT, [Rx prescribed 2] TEXT, [Potency 2] TEXT, [Frequency 2] TEXT, [Rx Prescribed 3] TEXT, [Potency 3] TEXT, [Frequency 3] TEXT, [Confidence] varchar(20), [Repertorisation File Name] TEXT, [case notes] TEXT, [RepCImage] varchar(255), [Hering] INT);
CREATE TABLE [athena active patient] ([patient id] INTEGER, [consultation id] INTEGER);
CREATE TABLE [Current Patient] ([Patient Unique ID] INTEGER, [Visit Unique ID] INTEGER, [Rep File Name] TEXT);
CREATE TABLE [Potency] ([Potency] varchar(20));
CREATE TABLE [Frequency] ([Frequency] varchar(20));
CREATE TABLE [Settings] ([Settings] varchar(20));
CREATE TABLE [Outcomes] ([Outcome] varchar(50));
CREATE TABLE [Confidence] ([Confidence] varchar(20));
