// Stand-in for the node's own library: DBAdapter hands each call on to Npgsql.
using System;
using System.Data;
using Npgsql;

namespace Node.Lib.Data
{
    /// <summary>
    /// Reads and writes one data source of the node's database
    /// </summary>
    public class DBAdapter
    {
        private string connectionString;

        /// <summary>
        /// The data source "node" (any case) takes its connection string from NODE_DB, else the
        /// local database that setup-db.sh makes
        /// </summary>
        public DBAdapter(string dataSource)
        {
            this.connectionString = Environment.GetEnvironmentVariable(dataSource.ToUpper() + "_DB")
                ?? "Host=localhost;Database=node;Username=node;Password=node";
        }

        /// <summary>
        /// Fill the table with the query's rows
        /// </summary>
        public void GetDataTable(string tableName, string query, DataTable table)
        {
            table.TableName = tableName;
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(query, this.connectionString))
                adapter.Fill(table);
        }

        /// <summary>
        /// Fill the data set's table tableName with the query's rows
        /// </summary>
        public void GetDataSet(string tableName, string query, DataSet dataSet)
        {
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(query, this.connectionString))
                adapter.Fill(dataSet, tableName);
        }

        /// <summary>
        /// Run a statement; values stand for $1, $2, ... in the query
        /// </summary>
        public int ExecuteNonQuery(string query, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(this.connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
            {
                foreach (object value in values)
                    command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Write the new and changed rows of the data set's table tableName back to that table
        /// </summary>
        public void UpdateDataSet(string tableName, DataSet dataSet)
        {
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter("select * from " + tableName, this.connectionString))
            using (NpgsqlCommandBuilder builder = new NpgsqlCommandBuilder(adapter))
                adapter.Update(dataSet, tableName);
        }
    }
}
