-- Tables of the receipts program. app_users is made by DatabaseHelper.CreateUsersTable at start.

CREATE TABLE owners (
    owner_id SERIAL PRIMARY KEY,
    last_name VARCHAR(100) NOT NULL,
    first_name VARCHAR(100) NOT NULL,
    middle_name VARCHAR(100)
);

CREATE TABLE apartments (
    apartment_id SERIAL PRIMARY KEY,
    address VARCHAR(255) NOT NULL
);

CREATE TABLE ownership_history (
    ownership_id SERIAL PRIMARY KEY,
    owner_id INTEGER NOT NULL REFERENCES owners (owner_id),
    apartment_id INTEGER NOT NULL REFERENCES apartments (apartment_id),
    end_date DATE
);

CREATE TABLE services (
    service_id SERIAL PRIMARY KEY,
    service_name VARCHAR(100) NOT NULL,
    unit VARCHAR(20) NOT NULL,
    unit_price NUMERIC(12, 2) NOT NULL
);

CREATE TABLE receipts (
    receipt_id SERIAL PRIMARY KEY,
    ownership_id INTEGER NOT NULL REFERENCES ownership_history (ownership_id),
    period_month INTEGER NOT NULL,
    period_year INTEGER NOT NULL,
    total_amount NUMERIC(12, 2) NOT NULL,
    penalty NUMERIC(12, 2) NOT NULL,
    issued_date DATE NOT NULL,
    paid BOOLEAN NOT NULL
);

CREATE TABLE receipt_details (
    detail_id SERIAL PRIMARY KEY,
    receipt_id INTEGER NOT NULL REFERENCES receipts (receipt_id),
    service_id INTEGER NOT NULL REFERENCES services (service_id),
    quantity NUMERIC NOT NULL,
    amount NUMERIC(12, 2) NOT NULL
);
