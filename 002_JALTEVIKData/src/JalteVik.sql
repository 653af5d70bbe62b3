-- The SQLite database behind JalteVikEntities: the tables of the model (JalteVik.ssdl), the
-- system_log_view view and the rows the code relies on. JalteVikDatabase.CreateIfMissing runs it
-- on a new file. Types: integer = long, int = int, bit = bool, datetime = DateTime (ISO-8601
-- text), nvarchar = string, blob = byte[].
-- The four independent associations keep their keys in columns no entity shows
-- (system_log.channel_id, system_log.device_id, channels.record_folder_id,
-- autorun_preferences.user_id); the four many-to-many ones use the join tables channel_channel_group,
-- channel_schedule, event_record_file and user_role.
-- channel_group.parent_id has no foreign key here: it is required, the root group included, and a
-- new root has no parent row to point at.

CREATE TABLE alarm_external (
    id integer PRIMARY KEY,
    common_alarm_rule_id integer NOT NULL REFERENCES common_alarm_rule (id),
    user_id nvarchar NOT NULL REFERENCES users (id),
    guid nvarchar
);
CREATE TABLE alarm_input_rule (
    id integer PRIMARY KEY,
    common_alarm_rule_id integer NOT NULL REFERENCES common_alarm_rule (id),
    alarm_input_no int NOT NULL,
    device_id integer NOT NULL REFERENCES devices (id)
);
CREATE TABLE archive_settings (
    id integer PRIMARY KEY,
    default_record_folder_id integer NOT NULL REFERENCES record_folder (id),
    snap_shot_folder nvarchar,
    is_parallel_record bit NOT NULL,
    record_format nvarchar,
    file_name_format nvarchar,
    is_recycle_record bit NOT NULL,
    file_store_days_limit integer NOT NULL,
    file_store_days_limit_enabled bit NOT NULL,
    package_size integer NOT NULL,
    warn_threshold integer NOT NULL,
    warn_threshold_percent integer NOT NULL,
    live_snap_itvl int,
    live_snap_cnt int,
    arch_snap_itvl int,
    arch_snap_cnt int,
    dev_snap_itvl int,
    dev_snap_cnt int
);
CREATE TABLE autorun_preferences (
    id integer PRIMARY KEY,
    is_autorun_checked integer NOT NULL,
    is_autologin_checked integer NOT NULL,
    user_id nvarchar REFERENCES users (id)
);
CREATE TABLE channel_channel_group (
    channel_id integer NOT NULL REFERENCES channels (id) ON DELETE CASCADE,
    channel_group_id integer NOT NULL REFERENCES channel_group (id) ON DELETE CASCADE,
    PRIMARY KEY (channel_id, channel_group_id)
);
CREATE TABLE channel_group (
    id integer PRIMARY KEY,
    parent_id integer NOT NULL,
    name nvarchar
);
CREATE TABLE channel_rtsp (
    id integer PRIMARY KEY,
    id_channel integer NOT NULL REFERENCES channels (id),
    link nvarchar,
    number integer NOT NULL
);
CREATE TABLE channel_schedule (
    channel_id integer NOT NULL REFERENCES channels (id) ON DELETE CASCADE,
    schedule_id integer NOT NULL REFERENCES schedules (id) ON DELETE CASCADE,
    PRIMARY KEY (channel_id, schedule_id)
);
CREATE TABLE channels (
    id integer PRIMARY KEY,
    device_id integer NOT NULL REFERENCES devices (id),
    guid nvarchar,
    name nvarchar,
    channel_number int NOT NULL,
    rec_streamtype_id integer NOT NULL,
    record_folder_id integer REFERENCES record_folder (id)
);
CREATE TABLE common_alarm_rule (
    id integer PRIMARY KEY,
    schedule_id integer NOT NULL REFERENCES schedules (id),
    common_alarm_rule_status_id integer NOT NULL REFERENCES common_alarm_rule_status (id),
    is_register_event integer NOT NULL,
    name nvarchar
);
CREATE TABLE common_alarm_rule_status (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE daily_schedule (
    id integer PRIMARY KEY,
    schedule_id integer NOT NULL REFERENCES schedules (id),
    day_type_id integer NOT NULL REFERENCES day_type (id)
);
CREATE TABLE day_type (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE device_type (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE devices (
    id integer PRIMARY KEY,
    vendor_id integer NOT NULL REFERENCES vendors (id),
    device_type_id integer NOT NULL REFERENCES device_type (id),
    guid nvarchar,
    name nvarchar,
    ip nvarchar,
    port integer NOT NULL,
    mac nvarchar,
    login nvarchar,
    password nvarchar,
    proxy_type_id integer REFERENCES proxy_type (id),
    proxy_ip nvarchar,
    proxy_port integer,
    is_removed int NOT NULL,
    addition_date datetime,
    removal_date datetime,
    model_name nvarchar,
    alarm_in_port_num integer NOT NULL
);
CREATE TABLE event_concrete_type (
    id integer PRIMARY KEY,
    event_subtype_id integer NOT NULL REFERENCES event_subtype (id),
    name nvarchar,
    message_string_format nvarchar
);
CREATE TABLE event_general_type (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE event_record_file (
    event_id integer NOT NULL REFERENCES events (id) ON DELETE CASCADE,
    record_file_id integer NOT NULL REFERENCES record_file (id) ON DELETE CASCADE,
    PRIMARY KEY (event_id, record_file_id)
);
CREATE TABLE event_subtype (
    id integer PRIMARY KEY,
    name nvarchar,
    event_general_type_id integer NOT NULL REFERENCES event_general_type (id)
);
CREATE TABLE event_type (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE events (
    id integer PRIMARY KEY,
    channel_id integer NOT NULL REFERENCES channels (id),
    event_type_id integer NOT NULL REFERENCES event_type (id),
    start_time datetime NOT NULL,
    stop_time datetime,
    added_by_system bit,
    external_event nvarchar
);
CREATE TABLE grid_channel_corespondance (
    id integer PRIMARY KEY,
    grid_id integer NOT NULL REFERENCES surv_grid (id),
    channel_id integer NOT NULL REFERENCES channels (id),
    grid_position integer NOT NULL,
    stream_type_id integer NOT NULL REFERENCES stream_type (id),
    play_sound int NOT NULL,
    keep_aspect_ratio int NOT NULL
);
CREATE TABLE grid_scheme (
    id integer PRIMARY KEY,
    name nvarchar,
    scheme blob
);
CREATE TABLE holiday_date (
    id integer PRIMARY KEY,
    schedule_id integer REFERENCES schedules (id),
    date datetime NOT NULL
);
CREATE TABLE markers (
    id integer PRIMARY KEY,
    version nvarchar,
    date datetime
);
CREATE TABLE motion_detection_rule (
    id integer PRIMARY KEY,
    common_alarm_rule_id integer NOT NULL REFERENCES common_alarm_rule (id),
    channel_id integer NOT NULL REFERENCES channels (id)
);
CREATE TABLE passwords_for_authentication (
    id integer PRIMARY KEY,
    login nvarchar,
    password nvarchar
);
CREATE TABLE proxy_type (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE record_file (
    id integer PRIMARY KEY,
    path nvarchar,
    start_record datetime NOT NULL,
    stop_record datetime,
    channel_id integer NOT NULL REFERENCES channels (id),
    fps integer NOT NULL,
    encode_mode integer NOT NULL,
    vendor integer NOT NULL
);
CREATE TABLE record_folder (
    id integer PRIMARY KEY,
    path nvarchar,
    max_size integer NOT NULL,
    is_recycle_record bit NOT NULL
);
CREATE TABLE roles (
    id nvarchar NOT NULL PRIMARY KEY,
    name nvarchar
);
CREATE TABLE rule_reaction_with_record (
    id integer PRIMARY KEY,
    common_alarm_rule_id integer NOT NULL REFERENCES common_alarm_rule (id),
    channel_id integer NOT NULL REFERENCES channels (id),
    duration int NOT NULL,
    show_in_alarm_window integer,
    is_recording integer NOT NULL
);
CREATE TABLE schedule_interval (
    id integer PRIMARY KEY,
    start_time datetime NOT NULL,
    stop_time datetime NOT NULL,
    daily_schedule_id integer NOT NULL REFERENCES daily_schedule (id)
);
CREATE TABLE schedules (
    id integer PRIMARY KEY,
    name nvarchar,
    is_permanent bit NOT NULL
);
CREATE TABLE session_info (
    id integer PRIMARY KEY,
    start_time datetime NOT NULL,
    stop_time datetime,
    last_log_time datetime NOT NULL
);
CREATE TABLE settings (
    id integer PRIMARY KEY,
    value nvarchar
);
CREATE TABLE stream_type (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE surv_grid (
    id integer PRIMARY KEY,
    name nvarchar,
    scheme_id integer NOT NULL REFERENCES grid_scheme (id),
    is_system_grid bit NOT NULL
);
CREATE TABLE system_log (
    record_id integer PRIMARY KEY,
    event_concrete_type_id integer NOT NULL REFERENCES event_concrete_type (id),
    datetime datetime NOT NULL,
    username nvarchar,
    message nvarchar,
    device_txt nvarchar,
    channel_txt nvarchar,
    channel_id integer REFERENCES channels (id),
    device_id integer REFERENCES devices (id)
);
CREATE TABLE user_history (
    id integer PRIMARY KEY,
    user_id nvarchar NOT NULL REFERENCES users (id),
    last_logged datetime NOT NULL
);
CREATE TABLE user_role (
    user_id nvarchar NOT NULL REFERENCES users (id) ON DELETE CASCADE,
    role_id nvarchar NOT NULL REFERENCES roles (id) ON DELETE CASCADE,
    PRIMARY KEY (user_id, role_id)
);
CREATE TABLE users (
    id nvarchar NOT NULL PRIMARY KEY,
    username nvarchar,
    password_hash nvarchar,
    creation_date datetime,
    comment nvarchar
);
CREATE TABLE vendors (
    id integer PRIMARY KEY,
    name nvarchar
);
CREATE TABLE window_properties (
    id integer PRIMARY KEY,
    left integer NOT NULL,
    top integer NOT NULL,
    width integer NOT NULL,
    height integer NOT NULL,
    surv_grid_id integer NOT NULL REFERENCES surv_grid (id),
    window_type_id integer NOT NULL,
    window_state integer NOT NULL
);

CREATE VIEW system_log_view AS
SELECT l.record_id AS id, l.event_concrete_type_id, l.datetime, l.username, l.device_txt AS device,
       l.channel_txt AS channel, l.message, c.name AS concrete_name, s.name AS subtype_name,
       g.name AS general_name
FROM system_log l
JOIN event_concrete_type c ON c.id = l.event_concrete_type_id
JOIN event_subtype s ON s.id = c.event_subtype_id
JOIN event_general_type g ON g.id = s.event_general_type_id;

CREATE INDEX ix_system_log_datetime ON system_log (datetime);
CREATE INDEX ix_system_log_event_concrete_type_id ON system_log (event_concrete_type_id);

-- Schedules 1 and 2 are the recording modes Continuous and Stop.
INSERT INTO schedules (id, name, is_permanent) VALUES
    (1, 'Непрерывная запись', 1),
    (2, 'Без записи', 1);

-- Rule states (RuleStatus): always on, off, on by its schedule.
INSERT INTO common_alarm_rule_status (id, name) VALUES
    (1, 'Включено'), (2, 'Выключено'), (3, 'По расписанию');

INSERT INTO day_type (id, name) VALUES
    (1, 'Понедельник'), (2, 'Вторник'), (3, 'Среда'), (4, 'Четверг'), (5, 'Пятница'),
    (6, 'Суббота'), (7, 'Воскресенье'), (8, 'Праздник');

-- General type 3 holds the integration events, shown only when integration is enabled.
INSERT INTO event_general_type (id, name) VALUES
    (1, 'Система'),
    (2, 'Действия пользователя'),
    (3, 'Интеграция');

INSERT INTO event_subtype (id, name, event_general_type_id) VALUES
    (1, 'Приложение', 1),
    (2, 'Устройства', 1),
    (3, 'Правила тревоги', 2),
    (4, 'Папки записи', 2);

-- The id of each concrete type is the value of SystemLogEventTypes named after the name; the
-- message is string.Format(message_string_format, args) with the args of AddLogRecord.
-- 1 SystemMessages_AddDeviceError (ip, port); 2 ChangeMdRuleToEnabled; 3 ChangeMdRuleToDisabled;
-- 4 ChangeLiRuleToEnabled (input number); 5 ChangeLiRuleToDisabled (input number);
-- 6 RecordFolderCreated (path, GB); 7 RecordFolderEdited (path, old GB, new GB);
-- 8 RecordFolderDeleted (path, GB); 21 start_app; 54 DISPOSING_APP.
INSERT INTO event_concrete_type (id, event_subtype_id, name, message_string_format) VALUES
    (1, 2, 'Ошибка добавления устройства', 'Не удалось добавить устройство {0}:{1}'),
    (2, 3, 'Детектор движения включён', 'Правило детектора движения включено'),
    (3, 3, 'Детектор движения выключен', 'Правило детектора движения выключено'),
    (4, 3, 'Тревожный вход включён', 'Правило тревожного входа {0} включено'),
    (5, 3, 'Тревожный вход выключен', 'Правило тревожного входа {0} выключено'),
    (6, 4, 'Папка записи создана', 'Создана папка записи {0} ({1} ГБ)'),
    (7, 4, 'Папка записи изменена', 'Изменена квота папки записи {0}: с {1} ГБ на {2} ГБ'),
    (8, 4, 'Папка записи удалена', 'Удалена папка записи {0} ({1} ГБ)'),
    (21, 1, 'Запуск приложения', 'Приложение запущено'),
    (54, 1, 'Завершение работы приложения', 'Приложение закрыто');

-- Row 1 is the current session; the start sets its times.
INSERT INTO session_info (id, start_time, stop_time, last_log_time) VALUES
    (1, datetime('now', 'localtime'), NULL, datetime('now', 'localtime'));

-- The default record folder (10 GB) and the archive settings that name it.
INSERT INTO record_folder (id, path, max_size, is_recycle_record) VALUES
    (1, 'C:\JalteVik\Records', 10737418240, 1);

INSERT INTO archive_settings (id, default_record_folder_id, snap_shot_folder, is_parallel_record,
    record_format, file_name_format, is_recycle_record, file_store_days_limit,
    file_store_days_limit_enabled, package_size, warn_threshold, warn_threshold_percent) VALUES
    (1, 1, 'C:\JalteVik\Snapshots', 0, NULL, NULL, 1, 30, 0, 0, 0, 10);

-- A scheme is: columns, rows, then for each place row by row the number of the cell that covers
-- it (a cell spanning several places repeats its number).
INSERT INTO grid_scheme (id, name, scheme) VALUES
    (1, '1x1', X'010100'),
    (2, '2x2', X'020200010203'),
    (3, '3x3', X'0303000102030405060708'),
    (4, '4x4', X'0404000102030405060708090A0B0C0D0E0F');

-- The streams of a channel: the values of StreamTypes (grid_channel_corespondance.stream_type_id).
INSERT INTO stream_type (id, name) VALUES
    (1, 'Primary'),
    (2, 'Secondary'),
    (3, 'Extra');

-- Lookups of the devices: the values of API.Vendor and DeviceTypes.
INSERT INTO vendors (id, name) VALUES
    (1, 'Generic');

INSERT INTO device_type (id, name) VALUES
    (1, 'Камера'),
    (2, 'Видеорегистратор');

INSERT INTO roles (id, name) VALUES
    ('admin', 'Администратор'),
    ('operator', 'Оператор'),
    ('integration', 'Клиент интеграции');

-- The first account: user admin, password admin (password_hash as UsersRepository.HashPassword makes it).
INSERT INTO users (id, username, password_hash, creation_date, comment) VALUES
    ('admin', 'admin', 'UDkL7xRpYKpU3d3A8iGH5w==:oY8pwDpPIryxtEycritWQ/OHTDU=', NULL, NULL);

INSERT INTO user_role (user_id, role_id) VALUES
    ('admin', 'admin');
