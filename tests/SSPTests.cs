using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.SSP;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// CSSP over its emulator transport: a device played by the test serves the emulator pipe and
    /// answers each request frame with the frames the test gives.
    /// </summary>
    public class SSPTests : IDisposable
    {
        /// <summary>
        /// Serves the emulator pipe; each received request is answered by the next function of the
        /// answer queue, or by the default answer once the queue is empty. The pipe is served again
        /// after the driver closes it (reconnects).
        /// </summary>
        internal class CFakeDevice : IDisposable
        {
            private readonly string m_strPipeName;
            private readonly Thread m_thread;
            /// <summary>
            /// Set by the test thread and read by the serving thread.
            /// </summary>
            private volatile bool m_bStop;
            private NamedPipeServerStream m_pipe;
            public readonly Queue<Func<byte[], byte[]>> answers = new Queue<Func<byte[], byte[]>>();
            public Func<byte[], byte[]> defaultAnswer;
            public readonly List<byte[]> requests = new List<byte[]>();
            public int connects;

            public CFakeDevice(string a_strPipeName)
            {
                m_strPipeName = a_strPipeName;
                // As a background thread, a hung server cannot keep the test process alive.
                m_thread = new Thread(serve) { IsBackground = true };
                m_thread.Start();
            }

            /// <summary>
            /// Stream.Read may return fewer bytes than asked, so this loops. It returns false once
            /// the stream ends, which means the driver closed the pipe.
            /// </summary>
            private static bool readExactly(Stream a_stream, byte[] a_nBuffer, int a_nOffset, int a_nCount)
            {
                while (a_nCount > 0)
                {
                    int n = a_stream.Read(a_nBuffer, a_nOffset, a_nCount);
                    if (n <= 0)
                    {
                        return false;
                    }
                    a_nOffset += n;
                    a_nCount -= n;
                }
                return true;
            }

            private void serve()
            {
                while (!m_bStop)
                {
                    // Any pipe failure ends only this connection. The loop then serves a new pipe
                    // unless stopped.
                    try
                    {
                        // One instance at a time. A new server stream is made for every
                        // connection, which lets the driver reconnect.
                        using (m_pipe = new NamedPipeServerStream(m_strPipeName, PipeDirection.InOut, 1))
                        {
                            m_pipe.WaitForConnection();
                            // Shared with the test thread, which enqueues answers and reads
                            // requests.
                            lock (requests)
                            {
                                connects++;
                            }
                            byte[] nHead = new byte[7];
                            while (readExactly(m_pipe, nHead, 0, 7))
                            {
                                // Byte 6 of the header counts the bytes that follow it.
                                byte[] nRequest = new byte[7 + nHead[6]];
                                Array.Copy(nHead, nRequest, 7);
                                if (!readExactly(m_pipe, nRequest, 7, nHead[6]))
                                {
                                    break;
                                }
                                Func<byte[], byte[]> answer;
                                lock (requests)
                                {
                                    requests.Add(nRequest);
                                    answer = answers.Count > 0 ? answers.Dequeue() : defaultAnswer;
                                }
                                // A null answer leaves the request unanswered, so the driver sees
                                // no reply.
                                if (answer != null)
                                {
                                    byte[] nAnswer = answer(nRequest);
                                    m_pipe.Write(nAnswer, 0, nAnswer.Length);
                                    m_pipe.Flush();
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public void Dispose()
            {
                // The flag is set first, so the loop exits after the unblocking connection.
                m_bStop = true;
                try
                {
                    // Unblocks a pending WaitForConnection.
                    using (NamedPipeClientStream client = new NamedPipeClientStream(".", m_strPipeName))
                    {
                        client.Connect(200);
                    }
                }
                catch (Exception)
                {
                }
                // Waits at most 2 s. A thread still stuck does not block process exit.
                m_thread.Join(2000);
            }
        }

        /// <summary>
        /// An answer frame to a request: its header, the given address, command, subcommand and
        /// payload, and the CRC.
        /// </summary>
        internal static byte[] answer(byte[] a_nRequest, int a_nSerialNumber, byte a_nCommand, byte a_nSubCommand, params byte[] a_nPayload)
        {
            // 7 header bytes, command, subcommand, payload and 2 bytes for the CRC. A 4-byte
            // payload gives 15 bytes.
            byte[] nFrame = new byte[11 + a_nPayload.Length];
            nFrame[0] = a_nRequest[0];
            nFrame[1] = a_nRequest[1];
            // The serial number is big-endian, so 4711 becomes 00 00 12 67.
            nFrame[2] = (byte)(a_nSerialNumber >> 24);
            nFrame[3] = (byte)(a_nSerialNumber >> 16);
            nFrame[4] = (byte)(a_nSerialNumber >> 8);
            nFrame[5] = (byte)a_nSerialNumber;
            // Counts the bytes after the header: 4 + payload length.
            nFrame[6] = (byte)(nFrame.Length - 7);
            nFrame[7] = a_nCommand;
            nFrame[8] = a_nSubCommand;
            Array.Copy(a_nPayload, 0, nFrame, 9, a_nPayload.Length);
            CSSPCommand.setCRC(nFrame);
            return nFrame;
        }

        /// <summary>
        /// A is an unsigned word and B a signed 16-bit value, both carried by command AB. Response
        /// code 5 of table RC reads "Valve blocked".
        /// </summary>
        private const string DATABASE =
            "<TurboDataSet>" +
            "<Table Name=\"Parameters\"><Column Name=\"ID\"/><Column Name=\"TYPE\"/>" +
            "<Row><Item>A</Item><Item>MOTOROLA WORD</Item></Row>" +
            "<Row><Item>B</Item><Item>MOTOROLA INT2</Item></Row>" +
            "</Table>" +
            "<Table Name=\"Commands\"><Column Name=\"ID\"/><Column Name=\"STRUCT\"/><Column Name=\"READABLE\"/><Column Name=\"WRITEABLE\"/>" +
            "<Column Name=\"READ_COMMAND\"/><Column Name=\"WRITE_COMMAND\"/><Column Name=\"RESP_CODE_TABLE\"/>" +
            "<Row><Item>AB</Item><Item>A;B</Item><Item>1</Item><Item>1</Item><Item>01 10</Item><Item>02 10</Item><Item>RC</Item></Row>" +
            "</Table>" +
            "<Table Name=\"ResponseCodes\"><Column Name=\"TABLE\"/><Column Name=\"CODE\"/><Column Name=\"LANGUAGE\"/><Column Name=\"TEXT\"/>" +
            "<Row><Item>RC</Item><Item>5</Item><Item>eng</Item><Item>Valve blocked</Item></Row>" +
            "</Table>" +
            "</TurboDataSet>";

        private readonly string m_strSuffix = "_" + Guid.NewGuid().ToString("N");
        private readonly string m_strDatabaseFile = Path.GetTempFileName();
        private readonly CFakeDevice m_device;
        private readonly CSSP m_ssp;

        public SSPTests()
        {
            // The pipe is already being served when the connection opens.
            m_device = new CFakeDevice("IXRIRIO.SSPEmulator" + m_strSuffix);
            File.WriteAllText(m_strDatabaseFile, DATABASE);
            m_ssp = new CSSP();
            m_ssp.connection = "EMULATOR" + m_strSuffix;
            m_ssp.loadDatabase(m_strDatabaseFile, false);
            m_ssp.busyWait = 1;
            m_ssp.openConnection();
        }

        public void Dispose()
        {
            // Only an open connection is closed.
            if (m_ssp.isOpen)
            {
                m_ssp.closeConnection();
            }
            m_device.Dispose();
            File.Delete(m_strDatabaseFile);
        }

        private CReadWriteParameter[] read(params string[] a_strIDs)
        {
            CReadWriteParameter[] parameters = new CReadWriteParameter[a_strIDs.Length];
            for (int i = 0; i < a_strIDs.Length; i++)
            {
                parameters[i] = new CReadWriteParameter() { id = a_strIDs[i] };
            }
            m_ssp.readParametersFromDevice(parameters, false, null);
            return parameters;
        }

        [Fact]
        public void readDecodesTheAnswerAfterNoise()
        {
            // Two noise bytes before the answer: the driver must resync on the header.
            m_device.answers.Enqueue(r =>
            {
                // Payload 01 02 FF FE gives A = 0x0102 = 258 and B = 0xFFFE = -2.
                byte[] nAnswer = answer(r, 4711, 0x01, 0x10, 0x01, 0x02, 0xFF, 0xFE);
                byte[] nNoisy = new byte[nAnswer.Length + 2];
                nNoisy[0] = 0x55;
                nNoisy[1] = 0xAA;
                nAnswer.CopyTo(nNoisy, 2);
                return nNoisy;
            });

            CReadWriteParameter[] parameters = read("A", "B");

            Assert.Equal(RWParameterErrorEnum.OK, parameters[0].errorEnum);
            Assert.Equal("258", parameters[0].data);
            Assert.Equal("-2", parameters[1].data);
            Assert.NotEqual(0, parameters[1].timeStamp);
            Assert.Equal(4711, m_ssp.lastAnswerSerialNumber);
            byte[] nRequest = m_device.requests[0];
            Assert.Equal(new byte[] { 0x01, 0x10 }, new byte[] { nRequest[7], nRequest[8] });
            Assert.True(CSSPCommand.checkCRC(nRequest));
        }

        [Fact]
        public void errorAnswerGivesTheErrorOfItsReasonBit()
        {
            // Command byte 0 marks an error answer; reason bit 0x02 is "not allowed".
            m_device.answers.Enqueue(r => answer(r, 1, 0x00, 0x02));

            CReadWriteParameter[] parameters = read("A");

            // An error answer is not retried: only one request is sent.
            Assert.Equal(RWParameterErrorEnum.ERROR_EXCEPTION, parameters[0].errorEnum);
            Assert.True(parameters[0].error.hasError);
            Assert.Null(parameters[0].data);
            Assert.Single(m_device.requests);
        }

        [Fact]
        public void internalErrorIsExplainedByTheErrorWord()
        {
            // Reason bit 0x04: the driver reads the internal error word (command C8) and takes the
            // text of its code from the command's response code table.
            m_device.answers.Enqueue(r => answer(r, 1, 0x00, 0x04));
            // Payload 00 05 is error code 5, which RC names "Valve blocked".
            m_device.answers.Enqueue(r => answer(r, 1, 0xC8, 0x00, 0x00, 0x05));

            CReadWriteParameter[] parameters = read("A");

            Assert.Equal(RWParameterErrorEnum.ERROR_EXCEPTION, parameters[0].errorEnum);
            Assert.Equal("Valve blocked", parameters[0].errorText);
            Assert.Equal(0xC8, m_device.requests[1][7]);
        }

        [Fact]
        public void busyAnswerIsRetried()
        {
            // Reason bit 0x10 is busy. The second answer gives A = 7.
            m_device.answers.Enqueue(r => answer(r, 1, 0x00, 0x10));
            m_device.answers.Enqueue(r => answer(r, 1, 0x01, 0x10, 0x00, 0x07, 0x00, 0x01));

            CReadWriteParameter[] parameters = read("A");

            Assert.Equal(RWParameterErrorEnum.OK, parameters[0].errorEnum);
            Assert.Equal("7", parameters[0].data);
            Assert.Equal(2, m_device.requests.Count);
        }

        [Fact]
        public void busyUntilRetriesRunOutGivesBusyError()
        {
            // One retry allowed makes two busy answers end with ERROR_BUSY.
            m_ssp.maxBusyRetries = 1;
            m_device.answers.Enqueue(r => answer(r, 1, 0x00, 0x10));
            m_device.answers.Enqueue(r => answer(r, 1, 0x00, 0x10));

            CReadWriteParameter[] parameters = read("A");

            Assert.Equal(RWParameterErrorEnum.ERROR_BUSY, parameters[0].errorEnum);
            Assert.Equal(2, m_device.requests.Count);
        }

        [Fact]
        public void wrongCrcIsRetriedOverANewConnection()
        {
            m_device.answers.Enqueue(r =>
            {
                byte[] nAnswer = answer(r, 1, 0x01, 0x10, 0x00, 0x07, 0x00, 0x01);
                // The last byte is part of the CRC, so flipping it makes the frame fail its check.
                nAnswer[nAnswer.Length - 1] ^= 0xFF;
                return nAnswer;
            });
            m_device.answers.Enqueue(r => answer(r, 1, 0x01, 0x10, 0x00, 0x08, 0x00, 0x01));

            CReadWriteParameter[] parameters = read("A");

            Assert.Equal(RWParameterErrorEnum.OK, parameters[0].errorEnum);
            Assert.Equal("8", parameters[0].data);
            Assert.Equal(2, m_device.requests.Count);
            // The resend goes over a second pipe connection.
            Assert.Equal(2, m_device.connects);
        }

        [Fact]
        public void noAnswerGivesCommunicationErrorAfterAllRetries()
        {
            // No answers are queued and there is no default answer, so the device stays silent.
            // One error retry makes two requests.
            m_ssp.maxErrorRetries = 1;
            m_ssp.reopen = false;

            CReadWriteParameter[] parameters = read("A");

            Assert.Equal(RWParameterErrorEnum.ERROR_COMMUNICATION, parameters[0].errorEnum);
            Assert.Equal(2, m_device.requests.Count);
        }

        [Fact]
        public void writeReadsTheOtherValuesOfTheCommandFirst()
        {
            // Writing A alone needs B, which the write command carries too: B is read first.
            m_device.answers.Enqueue(r => answer(r, 1, 0x01, 0x10, 0x00, 0x01, 0x00, 0x09));
            m_device.answers.Enqueue(r => answer(r, 1, 0x02, 0x10));
            // The write must carry B too, so the read answer supplies B = 9.
            CReadWriteParameter parameter = new CReadWriteParameter() { id = "A", data = "5" };

            m_ssp.writeParametersToDevice(new CReadWriteParameter[] { parameter }, null);

            Assert.Equal(RWParameterErrorEnum.OK, parameter.errorEnum);
            Assert.Equal(2, m_device.requests.Count);
            byte[] nWrite = m_device.requests[1];
            Assert.Equal(0x02, nWrite[7]);
            // A is written as the new 5 and B as the 9 just read.
            Assert.Equal(new byte[] { 0x00, 0x05, 0x00, 0x09 }, new byte[] { nWrite[9], nWrite[10], nWrite[11], nWrite[12] });
        }

        [Fact]
        public void writeTokenWritesItsValueBeforeTheRead()
        {
            // "$[write:B=3]$A": B is written before A is read. Writing B needs A: read, write, read.
            m_device.answers.Enqueue(r => answer(r, 1, 0x01, 0x10, 0x00, 0x01, 0x00, 0x02));
            m_device.answers.Enqueue(r => answer(r, 1, 0x02, 0x10));
            m_device.answers.Enqueue(r => answer(r, 1, 0x01, 0x10, 0x00, 0x04, 0x00, 0x03));

            CReadWriteParameter[] parameters = read("$[write:B=3]$A");

            Assert.Equal(RWParameterErrorEnum.OK, parameters[0].errorEnum);
            Assert.Equal("4", parameters[0].data);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x01 }, m_device.requests.ConvertAll(r => r[7]).ToArray());
            byte[] nWrite = m_device.requests[1];
            Assert.Equal(new byte[] { 0x00, 0x01, 0x00, 0x03 }, new byte[] { nWrite[9], nWrite[10], nWrite[11], nWrite[12] });
        }

        [Fact]
        public void unknownParameterIsNotSent()
        {
            // An ID missing from the Parameters table never reaches the device.
            CReadWriteParameter[] parameters = read("NOT_THERE");

            Assert.Equal(RWParameterErrorEnum.ERROR_EXCEPTION, parameters[0].errorEnum);
            Assert.Empty(m_device.requests);
        }
    }
}
