// The tables' [PrimaryKey, AutoIncrement] (DBEdge.cs, LocalDB.cs) name SQLite4Unity3d's attributes.
// The stand-in for that library hands on to sqlite-net-pcl, which finds the keys only by its own
// attribute types, so for the whole game these names are aliases of those types.
global using PrimaryKeyAttribute = SQLite.PrimaryKeyAttribute;
global using AutoIncrementAttribute = SQLite.AutoIncrementAttribute;
