-- The book shop's database (Microsoft SQL Server): the tables and columns that DataAccessLayer's SQL names.
create table typeinfo (
    typeID int identity(1,1) primary key,
    TypeName nvarchar(50) not null
);
create table CollegeID (
    CollegeID int identity(1,1) primary key,
    Name nvarchar(50) not null
);
create table Userinfos (
    UserID nvarchar(50) primary key,
    Name nvarchar(50),
    Realname nvarchar(50),
    Type nvarchar(20),
    Sex nvarchar(10),
    Phone nvarchar(30),
    Address nvarchar(200),
    Dormitory nvarchar(50),
    Dorphone nvarchar(30),
    Class nvarchar(50),
    Number nvarchar(30),
    CollegeID int
);
create table Shopinfo (
    ShopID int identity(1,1) primary key,
    Name nvarchar(50),
    UserID nvarchar(50),
    Owner nvarchar(50),
    Logosrc image,
    Des nvarchar(1000),
    Keyword nvarchar(100),
    Status int not null default 0,
    Score float not null default 0,
    Regtime datetime not null default getdate()
);
create table Bookinfo (
    BookID int identity(1,1) primary key,
    TypeID int,
    ShopID int,
    Title nvarchar(100),
    Price money,
    Discount money,
    ISBN nvarchar(30),
    Author nvarchar(50),
    Press nvarchar(100),
    Presstime nvarchar(30),
    Imagescr image,
    Des nvarchar(1000),
    Addtime datetime not null default getdate(),
    Hit int not null default 0,
    Score float not null default 0
);
create table Orderinfo (
    OrderID nvarchar(50) primary key,
    UserID nvarchar(50),
    Status int not null default 0
);
create table Orderrelate (
    ID int identity(1,1) primary key,
    OrderID nvarchar(50),
    BookID int,
    Price money,
    ShopID int,
    Num int
);
create table Cartinfo (
    ID int identity(1,1) primary key,
    UserID nvarchar(50),
    IP nvarchar(50),
    Book int,
    Shop int,
    Price money,
    Discount money,
    Bookname nvarchar(100),
    Num int not null default 1
);
create table Userfav (
    FavID int identity(1,1) primary key,
    BookID int,
    UserID nvarchar(50)
);
create table Bookcomment (
    ID int identity(1,1) primary key,
    UserID nvarchar(50),
    BookID int,
    Score int,
    Detail nvarchar(1000),
    Cmtime datetime not null default getdate()
);
create table Shopcomment (
    ID int identity(1,1) primary key,
    UserID nvarchar(50),
    ShopID int,
    Score int,
    Detail nvarchar(1000),
    Cmtime datetime not null default getdate()
);
create table Noticeinfo (
    ID int identity(1,1) primary key,
    Author nvarchar(50),
    Addtime datetime not null default getdate(),
    Content nvarchar(1000)
);
create table Loginfo (
    ID int identity(1,1) primary key,
    Username nvarchar(50),
    LogIP nvarchar(50)
);
insert into typeinfo (TypeName) values (N'计算机');
insert into typeinfo (TypeName) values (N'文学');
insert into typeinfo (TypeName) values (N'外语');
insert into CollegeID (Name) values (N'计算机学院');
insert into CollegeID (Name) values (N'文学院');
