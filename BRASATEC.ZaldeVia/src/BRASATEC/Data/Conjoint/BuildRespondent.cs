using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// A respondent coded for estimation: id, weight, covariates, the levels he kept, his
    /// constraints and his tasks as design matrices (X, one row per alternative) with the choice
    /// or weight of each alternative (Y). The build file keeps it in the binary record that
    /// Serialize writes and Deserialize reads; the id is kept apart from the record.
    /// </summary>
    [Serializable]
    public class BuildRespondent
    {
        /// <summary>
        /// One coded task: the design rows of its alternatives and their responses.
        /// </summary>
        [Serializable]
        public class Task
        {
            public TaskType Type { get; set; }

            public double[][] X { get; set; }

            public double[] Y { get; set; }

            public Task Clone()
            {
                return new Task
                {
                    Type = Type,
                    X = X == null ? null : X.Select(row => (double[])row.Clone()).ToArray(),
                    Y = Y == null ? null : (double[])Y.Clone()
                };
            }
        }

        public string ID { get; set; }

        public double Weight { get; set; }

        public double[] Demographics { get; set; }

        public bool[] IncludedLevels { get; set; }

        public Constraint[] Constraints { get; set; }

        public Task[] Tasks { get; set; }

        public int TaskCount
        {
            get { return Tasks == null ? 0 : Tasks.Length; }
        }

        public BuildRespondent Clone()
        {
            return new BuildRespondent
            {
                ID = ID,
                Weight = Weight,
                Demographics = Demographics == null ? null : (double[])Demographics.Clone(),
                IncludedLevels = IncludedLevels == null ? null : (bool[])IncludedLevels.Clone(),
                Constraints = Constraints == null ? null : Constraints.Select(c => c.Clone()).ToArray(),
                Tasks = Tasks == null ? null : Tasks.Select(t => t.Clone()).ToArray()
            };
        }

        /// <summary>
        /// The record: weight; covariate count and covariates; included-level count and one byte a
        /// level; constraint count (Int16) and per constraint type, attribute, comparator, level 1,
        /// level 2 and second attribute (Int16 each); task count (Int32) and per task its type
        /// (Int16), alternative and column counts (Int32), the rows of X and then Y.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Weight);
            double[] demographics = Demographics ?? new double[0];
            writer.Write(demographics.Length);
            foreach (double d in demographics)
                writer.Write(d);

            bool[] levels = IncludedLevels ?? new bool[0];
            writer.Write(levels.Length);
            foreach (bool b in levels)
                writer.Write(b);

            Constraint[] constraints = Constraints ?? new Constraint[0];
            writer.Write((short)constraints.Length);
            foreach (Constraint c in constraints)
            {
                writer.Write((short)c.Type);
                writer.Write((short)c.Attribute);
                writer.Write((short)c.Comparator);
                writer.Write((short)c.Level1);
                writer.Write((short)c.Level2);
                writer.Write((short)c.Attribute2);
            }

            Task[] tasks = Tasks ?? new Task[0];
            writer.Write(tasks.Length);
            foreach (Task t in tasks)
            {
                int alternatives = t.X == null ? 0 : t.X.Length;
                int columns = alternatives == 0 ? 0 : t.X[0].Length;
                writer.Write((short)t.Type);
                writer.Write(alternatives);
                writer.Write(columns);
                for (int a = 0; a < alternatives; a++)
                    for (int c = 0; c < columns; c++)
                        writer.Write(t.X[a][c]);
                for (int a = 0; a < alternatives; a++)
                    writer.Write(t.Y[a]);
            }
        }

        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    Serialize(writer);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the record Serialize wrote; the id is left as it is.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            Weight = reader.ReadDouble();
            Demographics = new double[reader.ReadInt32()];
            for (int i = 0; i < Demographics.Length; i++)
                Demographics[i] = reader.ReadDouble();

            IncludedLevels = new bool[reader.ReadInt32()];
            for (int i = 0; i < IncludedLevels.Length; i++)
                IncludedLevels[i] = reader.ReadBoolean();

            Constraints = new Constraint[reader.ReadInt16()];
            for (int i = 0; i < Constraints.Length; i++)
            {
                Constraints[i] = new Constraint
                {
                    Type = (ConstraintType)reader.ReadInt16(),
                    Attribute = reader.ReadInt16(),
                    Comparator = (ConstraintComparator)reader.ReadInt16(),
                    Level1 = reader.ReadInt16(),
                    Level2 = reader.ReadInt16(),
                    Attribute2 = reader.ReadInt16()
                };
            }

            Tasks = new Task[reader.ReadInt32()];
            for (int i = 0; i < Tasks.Length; i++)
            {
                var task = new Task { Type = (TaskType)reader.ReadInt16() };
                int alternatives = reader.ReadInt32();
                int columns = reader.ReadInt32();
                if (alternatives < 0 || columns < 0)
                    throw new InvalidDataException("The build file contains an invalid task size.");
                task.X = new double[alternatives][];
                for (int a = 0; a < alternatives; a++)
                {
                    task.X[a] = new double[columns];
                    for (int c = 0; c < columns; c++)
                        task.X[a][c] = reader.ReadDouble();
                }
                task.Y = new double[alternatives];
                for (int a = 0; a < alternatives; a++)
                    task.Y[a] = reader.ReadDouble();
                Tasks[i] = task;
            }
        }

        /// <summary>
        /// Reads the record starting at offset in the view and returns the number of bytes it
        /// took.
        /// </summary>
        public long Deserialize(MemoryMappedViewAccessor accessor, long offset)
        {
            using (var stream = new ViewStream(accessor, offset))
            using (var reader = new BinaryReader(stream))
            {
                Deserialize(reader);
                return stream.Position;
            }
        }

        /// <summary>
        /// Reads a view from a start offset on, as far as the reader asks.
        /// </summary>
        private sealed class ViewStream : Stream
        {
            private readonly MemoryMappedViewAccessor m_oAccessor;
            private readonly long m_lStart;
            private long m_lPosition;

            public ViewStream(MemoryMappedViewAccessor accessor, long start)
            {
                m_oAccessor = accessor;
                m_lStart = start;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { return m_oAccessor.Capacity - m_lStart; } }

            public override long Position
            {
                get { return m_lPosition; }
                set { throw new NotSupportedException(); }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int available = (int)Math.Min(count, Length - m_lPosition);
                if (available <= 0)
                    return 0;
                int read = m_oAccessor.ReadArray(m_lStart + m_lPosition, buffer, offset, available);
                m_lPosition += read;
                return read;
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }
        }
    }
}
