/*
 * Reads a connection string from app settings and connects the shared SqlDbConFactory. It then
 * recreates a Fruit table, fills an empty template of that table with three rows, and saves them
 * through SqlTransManagerForSingleTable. Finally it reads the rows back through the factory's read
 * connection. Connect runs first, and if it fails the program exits with code 1 before it touches
 * any table.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using CytaVia.FxData.FxDb;
using CytaVia.FxIO;

namespace CytaVia.Example
{
    /// <summary>
    /// Saves a few rows of a DataTable in one transaction and reads them back.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            SqlConnectionStringBuilder server = new SqlConnectionStringBuilder(connectionString);
            // The connection string is split into server, database, user and password because
            // Connect takes them separately. On failure the message names the executable's .txt
            // file, which ServerTest reads as the log.
            if (!SqlDbConFactory.Connect(server.DataSource, server.InitialCatalog, server.UserID, server.Password))
            {
                Console.WriteLine("Could not connect to " + server.DataSource + "; see " + QuickFile.GetCurrentExeName() + ".txt");
                return 1;
            }

            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                SqlCommand cmd = con.CreateCommand();
                // Dropping the table first lets the program run again and again against the same
                // database.
                cmd.CommandText = "DROP TABLE IF EXISTS Fruit";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "CREATE TABLE Fruit (ID int PRIMARY KEY, Name nvarchar(20) NOT NULL, Price decimal(10,2))";
                cmd.ExecuteNonQuery();

                // GetTbTemplate returns an empty table with Fruit's columns. The name is set so
                // that generated SQL, which uses the DataTable's own name, targets Fruit.
                DataTable fruits = SqlDbConFactory.Instance().GetConRead().GetTbTemplate("Fruit");
                fruits.TableName = "Fruit";
                // Values are given by column position: ID, Name, Price. Each row is in the Added
                // state, so the manager inserts it.
                fruits.Rows.Add(1, "apple", 1.20m);
                fruits.Rows.Add(2, "banana", 0.50m);
                fruits.Rows.Add(3, "cherry", 4.75m);

                SqlTransManagerForSingleTable manager = new SqlTransManagerForSingleTable(con);
                manager.AddTable(fruits);
                // Execute runs on con, so it must happen inside this using block while the
                // connection is still open; it prints Saved: True when the save succeeds.
                Console.WriteLine("Saved: " + manager.Execute());
            }

            // The read-back runs after con is disposed and goes through the factory's own
            // connection instead.
            DataTable saved = SqlDbConFactory.Instance().GetConRead().GetData("SELECT ID, Name, Price FROM Fruit ORDER BY ID");
            foreach (DataRow row in saved.Rows)
                Console.WriteLine("{0} {1} {2}", row["ID"], row["Name"], row["Price"]);
            return 0;
        }
    }
}
