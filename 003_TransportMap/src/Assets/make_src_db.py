#!/usr/bin/env python3
"""Writes the sample city database (Wroclaw centre) that the app embeds as src.sqlite.

    python3 make_src_db.py OUTPUT [--new-station]

Names and colours are encrypted as Crypt.Encode does (AES-128-ECB, PKCS7, lowercase hex) with the
key found in ../Crypt.cs. --new-station adds one station (Plac Bema on bus 145).
"""
import argparse, os, re, sqlite3
from cryptography.hazmat.primitives import padding
from cryptography.hazmat.primitives.ciphers import Cipher, algorithms, modes

TRAM, BUS = 3, 2
TYPES = [(TRAM, 1), (BUS, 2)]  # ID, SO
STATIONS = {  # ID: name, lat, lon, type, label angle
    1: ("Dworzec Główny", 51.0986, 17.0362, TRAM, -90), 2: ("Świdnicka", 51.1046, 17.0307, TRAM, 180),
    3: ("Rynek", 51.1093, 17.0287, TRAM, 180), 4: ("Galeria Dominikańska", 51.1077, 17.0402, TRAM, -90),
    5: ("Plac Grunwaldzki", 51.1118, 17.0601, TRAM, 90), 6: ("Ogród Zoologiczny", 51.1046, 17.0746, TRAM, -90),
    7: ("Biskupin", 51.1010, 17.1043, TRAM, 0), 8: ("Hala Stulecia", 51.1073, 17.0775, TRAM, 90),
    9: ("Most Pomorski", 51.1175, 17.0298, TRAM, 180), 10: ("Łokietka", 51.1203, 17.0378, TRAM, 90),
    11: ("Plac Jana Pawła II", 51.1127, 17.0218, TRAM, 90), 12: ("Kuźniki", 51.1275, 16.9630, TRAM, 90),
    13: ("Leśnica", 51.1449, 16.8668, TRAM, 90), 14: ("Krzyki", 51.0754, 17.0078, TRAM, -90),
    15: ("Port Lotniczy", 51.1030, 16.8861, BUS, -90), 16: ("Sępolno", 51.0987, 17.0905, BUS, 0),
}
LINES = {  # ID: name, colour, type, stations in order
    1: ("2", "E53935", TRAM, [7, 6, 5, 4, 2, 1]),
    2: ("8", "FDD835", TRAM, [10, 9, 3, 2, 1, 14]),
    3: ("10", "1E88E5", TRAM, [13, 12, 11, 3, 4, 5, 8]),
    4: ("106", "FB8C00", BUS, [15, 11, 1]),
    5: ("145", "8E24AA", BUS, [16, 8, 5, 10]),
}
CALENDAR = [(1, "1111100", 0, 0), (2, "0000011", 1, 0), (3, "1111111", 0, 0)]  # id, days, exceptions, particular dates
SERVICES = [  # line, calendar, first, last, journeys, first departures, last arrivals, full run, time, frequency most/max
    (1, 1, 7, 1, 72, "04:35", "23:20", "05:02", "23:47", 1, "00:27", 10, 15),
    (1, 1, 1, 7, 71, "04:45", "23:30", "05:12", "23:57", 1, "00:27", 10, 15),
    (1, 2, 7, 1, 40, "05:05", "23:05", "05:32", "23:32", 1, "00:27", 20, 20),
    (1, 2, 1, 7, 40, "05:15", "23:15", "05:42", "23:42", 1, "00:27", 20, 20),
    (2, 1, 10, 14, 60, "04:55", "22:55", "05:29", "23:29", 1, "00:34", 12, 15),
    (2, 1, 14, 10, 60, "04:40", "22:40", "05:14", "23:14", 1, "00:34", 12, 15),
    (2, 2, 10, 14, 36, "05:25", "22:25", "05:59", "22:59", 1, "00:34", 20, 30),
    (2, 2, 14, 10, 36, "05:10", "22:10", "05:44", "22:44", 1, "00:34", 20, 30),
    (3, 1, 13, 8, 64, "04:41", "23:05", "05:32", "23:56", 1, "00:51", 12, 20),
    (3, 1, 8, 13, 63, "04:50", "23:10", "05:41", "00:01", 1, "00:51", 12, 20),
    (3, 1, 11, 8, 6, "06:02", "07:20", "06:25", "07:43", 0, "00:23", 15, 15),
    (3, 2, 13, 8, 38, "05:11", "22:45", "06:02", "23:36", 1, "00:51", 20, 30),
    (3, 2, 8, 13, 38, "05:20", "22:50", "06:11", "23:41", 1, "00:51", 20, 30),
    (4, 3, 15, 1, 48, "04:20", "23:40", "04:58", "00:18", 1, "00:38", 20, 30),
    (4, 3, 1, 15, 48, "04:05", "23:25", "04:43", "00:03", 1, "00:38", 20, 30),
    (5, 1, 16, 10, 30, "05:15", "21:45", "05:38", "22:08", 1, "00:23", 30, 40),
    (5, 1, 10, 16, 30, "05:40", "22:10", "06:03", "22:33", 1, "00:23", 30, 40),
    (5, 1, 16, 10, 1, "23:30", "23:30", "23:53", "23:53", 1, "00:23", 0, 0),
]


def main():
    args = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    args.add_argument("output")
    args.add_argument("--new-station", action="store_true", help="add Plac Bema between Plac Grunwaldzki and Łokietka")
    args = args.parse_args()
    with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Crypt.cs"), encoding="utf-8") as f:
        key = bytes.fromhex(re.search(r'key = "([0-9a-fA-F]{32})"', f.read()).group(1))

    def enc(text):
        padder = padding.PKCS7(128).padder()
        data = padder.update(text.encode("utf-8")) + padder.finalize()
        encryptor = Cipher(algorithms.AES(key), modes.ECB()).encryptor()
        return (encryptor.update(data) + encryptor.finalize()).hex()

    stations, lines = dict(STATIONS), {k: (n, c, t, list(s)) for k, (n, c, t, s) in LINES.items()}
    if args.new_station:
        stations[17] = ("Plac Bema", 51.1169, 17.0453, BUS, 90)
        lines[5][3].insert(3, 17)

    across = {s: [l for l in lines if s in lines[l][3]] for s in stations}
    starts = {s: [l for l in lines if s in (lines[l][3][0], lines[l][3][-1])] for s in stations}
    if os.path.exists(args.output):
        os.remove(args.output)
    db = sqlite3.connect(args.output)
    db.executescript("""
        PRAGMA page_size = 1024;
        CREATE TABLE t_type (ID INTEGER PRIMARY KEY, SO INTEGER);
        CREATE TABLE t_line (ID INTEGER PRIMARY KEY, Name TEXT, Color TEXT, TypeID INTEGER);
        CREATE TABLE t_station (ID INTEGER PRIMARY KEY, Lat REAL, Lon REAL, Name TEXT, TypeID INTEGER,
            LinesAcrossId TEXT, LinesStarts TEXT, NameShiftAngle INTEGER, Main INTEGER, ParentID INTEGER, PairsStat TEXT);
        CREATE TABLE t_pair (ID INTEGER PRIMARY KEY, A INTEGER, B INTEGER);
        CREATE TABLE t_route (ID INTEGER PRIMARY KEY, LineID INTEGER, PairID INTEGER, SO INTEGER);
        CREATE TABLE t_calendar (id INTEGER PRIMARY KEY, schedule TEXT, has_exceptions INTEGER,
            is_served_only_on_particular_dates INTEGER);
        CREATE TABLE t_services_stat (id INTEGER PRIMARY KEY, line_id INTEGER, calendar_id INTEGER,
            first_station_id INTEGER, last_station_id INTEGER, stations_count INTEGER, journey_count INTEGER,
            first_departure_time_min TEXT, first_departure_time_max TEXT, last_arrival_time_min TEXT,
            last_arrival_time_max TEXT, is_from_first_to_last INTEGER, journey_time TEXT,
            frequency_most INTEGER, frequency_max INTEGER);
    """)
    db.executemany("INSERT INTO t_type VALUES (?, ?)", TYPES)
    db.executemany("INSERT INTO t_line VALUES (?, ?, ?, ?)", [(k, enc(n), enc(c), t) for k, (n, c, t, _) in lines.items()])

    # Main stations, each with two stops: one per type it serves, or one per direction.
    child = 100
    for sid, (name, lat, lon, type_id, angle) in sorted(stations.items()):
        ids = across[sid]
        stat = str(len(ids))
        db.execute("INSERT INTO t_station VALUES (?, ?, ?, ?, ?, ?, ?, ?, 1, 0, ?)",
                   (sid, lat, lon, enc(name), type_id, ";".join(map(str, ids)), ",".join(map(str, starts[sid])) or None, angle, stat))
        groups = [[l for l in ids if lines[l][2] == t] for t in (TRAM, BUS)]
        groups = [g for g in groups if g] if all(groups) else [ids, ids]
        for i, group in enumerate(groups):
            child += 1
            db.execute("INSERT INTO t_station VALUES (?, ?, ?, ?, ?, ?, NULL, ?, 0, ?, ?)",
                       (child, round(lat + (0.0003 if i else -0.0003), 6), round(lon + (0.0004 if i else -0.0004), 6),
                        enc(name), lines[group[0]][2], ";".join(map(str, group)), angle, sid, stat))

    # One pair per pair of neighbouring stations, shared by every line that runs between them.
    pairs = {}
    for lid, (_, _, _, seq) in sorted(lines.items()):
        for so, (a, b) in enumerate(zip(seq, seq[1:]), 1):
            ab = frozenset((a, b))
            if ab not in pairs:
                pairs[ab] = len(pairs) + 1
                db.execute("INSERT INTO t_pair VALUES (?, ?, ?)", (pairs[ab], a, b))
            db.execute("INSERT INTO t_route (LineID, PairID, SO) VALUES (?, ?, ?)", (lid, pairs[ab], so))

    db.executemany("INSERT INTO t_calendar VALUES (?, ?, ?, ?)", CALENDAR)
    # stations_count counts the stations between first and last along the line.
    db.executemany("INSERT INTO t_services_stat (line_id, calendar_id, first_station_id, last_station_id, stations_count, "
                   "journey_count, first_departure_time_min, first_departure_time_max, last_arrival_time_min, "
                   "last_arrival_time_max, is_from_first_to_last, journey_time, frequency_most, frequency_max) "
                   "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                   [(l, c, f, t, abs(lines[l][3].index(t) - lines[l][3].index(f)) + 1, *rest) for l, c, f, t, *rest in SERVICES])
    db.commit()
    db.execute("VACUUM")
    db.close()


if __name__ == "__main__":
    main()
