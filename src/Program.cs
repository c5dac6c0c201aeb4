/*
 * A command-line converter built on Aspose.Pdf, called as "input... output code", where the last
 * argument is a numeric code that must match a value derived from the first input and output
 * paths. Main validates the arguments, copies them into the static ArgsList, loads a license from
 * Base64 data, then dispatches on the output and input extensions. The converters read only
 * ArgsList, so they depend on Main having filled it first. The outcome is printed to standard
 * output and returned as the exit code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Pdf;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Text;

namespace PdfOperate
{
    class Program
    {
        public enum ExitCode
        {
            Success                 = 0,
            Failure                 = 1,
            Parameter               = 2,
            UnExist                 = 3,
            Encryption              = 4,
            UnRead                  = 5
        }
        /// <summary>
        /// Dispatch sets this to Parameter on unsupported extensions; the converters never change
        /// it, so it stays Success after a conversion that completes.
        /// </summary>
        public static ExitCode Result                       = ExitCode.Success;
        public static string Key                            = "ImPlAcEwItHiNaPrOdUcTkEyaSpOsSiBlE";
        private static List<string> ArgsList                = new List<string>();
        /// <summary>
        /// Hashed with SHA-256 in CalculatePrivateKey, so any string length yields a 32-byte AES
        /// key.
        /// </summary>
        private readonly static string Aes_Key              = "ImPlAcEwItHiNaPrOdUcTkEyaSpOsSiBlE";

        private static int Main(string[] args)
        {
            try
            {
                int privatekey = -1;
                // Three arguments is the minimum, since one input, the output and the code are all
                // required.
                if (args.Length < 3 || !Int32.TryParse(args[args.Length - 1], out privatekey))
                {
                    StdNotify(ExitCode.Parameter);
                    return (int)ExitCode.Parameter;
                }

                // Only the first input is checked here; a missing later input throws inside a
                // converter and ends in the catch.
                if (!File.Exists(args[0]))
                {
                    StdNotify(ExitCode.UnExist);
                    return (int)ExitCode.UnExist;
                }

                ArgsList = args.ToList();
                //Calculate private key
                int result = CalculatePrivateKey(ArgsList[0], ArgsList[ArgsList.Count - 2]);
                // A successful derivation is masked non-negative, so -1 marks only failure and can
                // never match.
                if (result == -1 || result != privatekey)
                {
                    StdNotify(ExitCode.Parameter);
                    return (int)ExitCode.Parameter;
                }
                // Key must be valid Base64; otherwise the decode throws and Main returns Failure.
                Stream licensestream = new MemoryStream(Convert.FromBase64String(Key));
                licensestream.Seek(0, SeekOrigin.Begin);
                License NewLicense = new License();
                NewLicense.SetLicense(licensestream);

                // The comparison ignores case, so "OUT.PDF" still selects the PDF branch; input
                // extensions such as ".jpeg" or ".tif" are not listed and fall to Parameter.
                switch (Path.GetExtension(ArgsList[ArgsList.Count - 2]).ToLower())
                {
                    case ".pdf":
                        {
                            switch(Path.GetExtension(ArgsList[0]).ToLower())
                            {
                                case ".png":
                                case ".jpg":
                                case ".bmp":
                                case ".gif":
                                case ".tiff":
                                    ImageToPdf();
                                    break;
                                case ".pdf":
                                    MergePdf();
                                    break;
                                default:
                                    Result = ExitCode.Parameter;
                                    break;
                            }
                            break;
                        }
                    case ".svg":
                        {
                            // SVG accepts exactly one input, so Count is 3 and ArgsList[1] is the
                            // output.
                            if(ArgsList.Count > 3)
                            {
                                Result = ExitCode.Parameter;
                                break;
                            }
                            ConverterToSvg();
                            break;
                        }
                    default: { Result = ExitCode.Parameter; break; }
                }

            }
            catch
            {
                // Unlike every other path, this returns without printing a code.
                return (int)ExitCode.Failure;
            }
            StdNotify(Result);
            return (int)Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StdNotify(ExitCode code)
        {
            Console.WriteLine((int)code);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CalculatePrivateKey(string input, string output)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Aes_Key));
                    byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(input + output), new byte[16]);
                    // The key is an AES-256 key, the IV is all zeros, and the plaintext is the
                    // input path followed directly by the output path. The first four cipher bytes
                    // become an int, and masking with Int32.MaxValue clears the sign bit, giving a
                    // result from 0 to 2147483647.
                    return BitConverter.ToInt32(cipher, 0) & Int32.MaxValue;
                }
            }
            catch
            {
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConverterToSvg()
        {
            new Document(ArgsList[0]).Save(ArgsList[1], SaveFormat.Svg);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MergePdf()
        {
            Document document = new Document();
            // For "a.pdf b.pdf out.pdf 7", Count is 4, so i runs 0 and 1 over the inputs only.
            for (int i = 0; i < ArgsList.Count - 2; i++)
            {
                // Pages are appended in argument order, so the merged file follows the command
                // line.
                document.Pages.Add(new Document(ArgsList[i]).Pages);
            }
            document.Save(ArgsList[ArgsList.Count - 2]);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImageToPdf()
        {
            Document document = new Document();
            for (int i = 0; i < ArgsList.Count - 2; i++)
            {
                // Each image gets a page of its own, in argument order.
                document.Pages.Add().Paragraphs.Add(new Image { File = ArgsList[i] });
            }
            document.Save(ArgsList[ArgsList.Count - 2]);
            return true;
        }

    }
}
