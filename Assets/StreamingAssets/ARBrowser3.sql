-- Schema of the app's local database (the tables and columns DBHelper's SQL reads and writes).
CREATE TABLE IF NOT EXISTS bookinfo (appid TEXT PRIMARY KEY, name TEXT, type INTEGER, tag TEXT, money INTEGER, intruduction TEXT, isBuy INTEGER, dlurl TEXT);
CREATE TABLE IF NOT EXISTS packetconfig (packetid TEXT PRIMARY KEY, packetname TEXT, tag TEXT, url TEXT, scenetemplate TEXT, packeticonpath TEXT, maxver INTEGER, minver INTEGER);
CREATE TABLE IF NOT EXISTS userinfos (id INTEGER PRIMARY KEY AUTOINCREMENT, unionid TEXT UNIQUE, username TEXT, headimgurl TEXT, refreshtoken TEXT, lasttime TEXT, type INTEGER, lastuser INTEGER);
CREATE TABLE IF NOT EXISTS countcache (id INTEGER PRIMARY KEY AUTOINCREMENT, tag TEXT, url TEXT, paramsstr TEXT, requesttype INTEGER, errormsg TEXT);
CREATE TABLE IF NOT EXISTS zipinfo (id TEXT PRIMARY KEY, inpath TEXT, outpath TEXT, type INTEGER, isAsync INTEGER, isDecompress INTEGER);
CREATE TABLE IF NOT EXISTS orderlist (id TEXT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS localappinfo (appid TEXT PRIMARY KEY);
