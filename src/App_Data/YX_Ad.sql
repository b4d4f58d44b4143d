-- 广告表 (Microsoft SQL Server)
CREATE TABLE YX_Ad (
    YX_ID int IDENTITY(1,1) PRIMARY KEY,
    YX_AdType smallint NOT NULL,
    YX_AdName varchar(500),
    YX_AdUrl varchar(500),
    YX_AdExp varchar(100),
    YX_AdWidth smallint,
    YX_AdHeight smallint,
    YX_AdAddr varchar(2000),
    YX_AdBz varchar(200),
    YX_Addtime varchar(50)
);
