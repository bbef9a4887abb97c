-- Локальная БД чеков, не дошедших до сервера (ApplicationContext): таблицы Cheques и SimplePayments
CREATE TABLE IF NOT EXISTS "Cheques" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Check_number" int NOT NULL,
    "Amount" decimal NOT NULL,
    "Check_type" int NOT NULL,
    "Rn_kkt" nvarchar,
    "Fn" nvarchar,
    "Fd" nvarchar,
    "Fp" nvarchar,
    "Inn" nvarchar,
    "Cashshift" bigint NOT NULL,
    "Payment_id" bigint NOT NULL,
    "Payment_type" bigint NOT NULL,
    "DateUpdate" datetime NOT NULL,
    "Description" nvarchar,
    "Type_payment" nvarchar,
    "Apartment_type" nvarchar,
    "Account_id" bigint,
    "Method" int,
    "Return_check" nvarchar
);
CREATE TABLE IF NOT EXISTS "SimplePayments" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Payments_id" int NOT NULL,
    "Payment_type" int NOT NULL,
    "Amount" decimal NOT NULL,
    "Source" int NOT NULL
);
