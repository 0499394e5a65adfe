create table if not exists NODE_PROCESS_MONITOR (
    PID varchar(36) primary key,
    TRANSACTION_ID varchar(100),
    OPERATION_ID varchar(100),
    PROCESS_NAME varchar(200),
    PROCESS_STATUS varchar(20),
    UPDATED_DTTM timestamp,
    UPDATED_BY varchar(50),
    NODE_ADDRESS varchar(500)
);

create table if not exists SYS_SEQUENCE_NO (
    TABLE_NAME varchar(100),
    COLUMN_NAME varchar(100),
    LAST_USED_NUMBER integer not null,
    primary key (TABLE_NAME, COLUMN_NAME)
);

insert into SYS_SEQUENCE_NO (TABLE_NAME, COLUMN_NAME, LAST_USED_NUMBER)
values ('NODE_OPERATION_LOG_STATUS', 'OPERATION_LOG_STATUS_ID', 0) on conflict do nothing;

create table if not exists NODE_OPERATION_LOG_STATUS (
    OPERATION_LOG_STATUS_ID integer primary key,
    OPERATION_LOG_ID integer,
    STATUS_CD varchar(20),
    MESSAGE varchar(500),
    CREATED_DTTM timestamp,
    CREATED_BY varchar(50)
);
