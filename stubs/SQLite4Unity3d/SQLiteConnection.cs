// Stand-in for SQLite4Unity3d (namespace SQLite4Unity3d): the connection the game opens, handed on to
// the NuGet package sqlite-net-pcl (namespace SQLite), whose SQLiteConnection does all the work.
// The game's [PrimaryKey] and [AutoIncrement] are sqlite-net's own attribute types, named through the
// aliases in src/SQLiteAttributeAliases.cs (sqlite-net finds them by exact type).
using System;

namespace SQLite4Unity3d
{
    /// <summary>How the database file is opened; same values as sqlite-net's (and SQLite's) flags.</summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadWrite = 2,
        Create = 4
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        /// <summary>
        /// The text form of stored DateTime values when they are not stored as ticks, as the old
        /// library wrote them; the game's raw SQL compares timestamps against text in this form.
        /// </summary>
        public const string DateTimeTextFormat = "yyyy-MM-dd HH:mm:ss";

        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true)
            : base(new SQLite.SQLiteConnectionString(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks,
                dateTimeStringFormat: DateTimeTextFormat))
        {
        }
    }
}
