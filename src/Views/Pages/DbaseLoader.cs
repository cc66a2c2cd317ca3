/*
 * Reads every row of one dBASE table through the Microsoft dBASE ODBC driver and maps the first
 * eight columns of each row into a DbaseRecord list. Opening, querying and reading share one try,
 * so any failure is only printed to the console and the caller gets the rows read before it,
 * possibly none.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public class DbaseLoader
    {
        // Folder path where the DBF files are located
        private const string DbaseFolderPath = @"C:\vivaldi\store1";
        private const string TableName = "HOTELRTE.DBF";  // Name of the DBF file in the folder

        // Method to load data from the DBF file
        public static List<DbaseRecord> LoadDbaseData()
        {
            List<DbaseRecord> records = new List<DbaseRecord>();

            // Connection string for the Microsoft dBASE Driver
            string connectionString = $"Driver={{Microsoft dBASE Driver (*.dbf,*.ndx,*.mdx)}};Dbq={DbaseFolderPath};";

            using (var connection = new OdbcConnection(connectionString))
            {
                try
                {
                    connection.Open();
                    string query = $"SELECT * FROM {TableName}";

                    using (var command = new OdbcCommand(query, connection))
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by position, so the table's column order must
                            // match; a null or mismatched value throws, ending the read at that
                            // row.
                            DbaseRecord record = new DbaseRecord
                            {
                                Route = reader.GetInt32(0),
                                Name = reader.GetString(1),
                                AROff = reader.GetString(2),
                                CompLimit = reader.GetString(3),
                                CompDisc = reader.GetString(4),
                                Email = reader.GetString(5),
                                Address = reader.GetString(6),
                                Phone = reader.GetString(7),
                            };

                            records.Add(record);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error loading DBF file: " + ex.Message);
                }
            }

            return records;
        }
    }
}
