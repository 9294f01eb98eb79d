/*
 * Keeps app-wide state in static members that any screen can read or overwrite: account, login and
 * update flags, release notes, payer and branch names, and sender, wire, recipient and validation
 * data, several paired with a copy whose name ends in BK. Nothing here sets or clears them, so a
 * caller must assign a value before another screen reads it. One helper copies a stream's contents
 * into a byte array.
 */
using BeldaRo.Data.Configuration;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Data.Senders.AdditionalInfoInput;
using BeldaRo.Data.Wire.WireInput;
using BeldaRo.Data.Wire.WireValidateOutput;
using System;
using System.Collections.Generic;
using System.IO;

namespace BeldaRo.Data
{
    public class GlobalValues
    {
        /// <summary>
        /// Subscription key sent by the reset password screen; never reassigned.
        /// </summary>
        public static string ApiKey = Constants.IM_ApiSubcriptionKey;

        public static bool IsNotNewAccount;
        public static bool IsNewAccount;
        public static bool IsBtnPhone;

        public static bool IsSendMoney;
        public static bool IsUpdateAvailable;
        public static string UpdateVersionNumber;
        public static bool IsVersionRequired;
        public static System.Collections.Generic.List<AppRelease> ReleaseNotes;

        public static long CompSenderIdRecordId { get; set; }
        public static bool IsLogIn;
        public static bool IsTimeOut;
        public static string PayerName { get; set; }

        public static string BranchName { get; set; }

        public static string PayerNameBK { get; set; }

        public static string BranchNameBK { get; set; }

        public static string PinNumber { get; set; }

        public static string DeviceId { get; set; }
        public static string DestinyFlag;
        public static string OriginFlag;

        /// <summary>
        /// Unlike the other members this is an instance property, so its value is not shared
        /// through the class.
        /// </summary>
        public bool IsPaymentWithCard { get; set; }

        public static AdditionalInfoInput AdditionalInfoInput { get; set; }
        public static AdditionalInfoInput AdditionalInfoInputBK { get; set; }

        public static WireInput OptionalInfo { get; set; }
        public static WireInput OptionalInfoBK { get; set; }

        public static long? userPaymentMethodInfoId { get; set; }

        public static WireValidateOutput WireValidateOutput { get; set; }


        public static long? BKStyleId;
        public static string BKDeliveryMethod;
        public static long? BKTranTypeId;

        public static RecipientUpdateInput RecipientUpdateInput { get; set; }


        /// <summary>
        /// Reads a seekable stream from position 0 to its end and restores the original position
        /// afterwards, even if reading throws; a non-seekable stream is read from wherever it
        /// stands. An empty stream yields a zero-length array.
        /// </summary>
        public static byte[] ConvertStreamToByteArray(Stream stream)
        {
            long originalPosition = 0;

            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[16 * 1024];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    if (totalBytesRead == readBuffer.Length)
                    {
                        // A full buffer may just mean the stream has ended, so one byte is probed;
                        // if one came back the buffer doubles and that byte is kept. Example: a
                        // 20,000-byte stream fills 16,384 bytes, the probe finds another, the
                        // buffer grows to 32,768 and later reads bring the total to 20,000.
                        int nextByte = stream.ReadByte();

                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];

                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);

                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);

                            readBuffer = temp;

                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;

                // Trims to the bytes actually read; a stream of exactly 16,384 bytes returns the
                // read buffer itself.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];

                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }

                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }
    }
}
