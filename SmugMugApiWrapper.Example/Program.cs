using System;
using System.Collections.Generic;
using SmugMugApiWrapper;

namespace SmugMugApiWrapper.Example
{
    /// <summary>
    /// Logs in, uploads the files to the album (made when missing) and lists that album's images.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: Example.exe EMAIL PASSWORD ALBUM FILE...");
                return 2;
            }

            int result = Run(args);
            // SmugMugApi logs out as it is finalized: let that happen now, while the process can
            // still reach the service, not while it shuts down
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return result;
        }

        private static int Run(string[] args)
        {
            try
            {
                SmugMugApi api = new SmugMugApi(args[0], args[1]);

                PostPicturesToSmugMugArguments postArgs = new PostPicturesToSmugMugArguments();
                postArgs.AlbumName = args[2];
                api.PostPicturesToSmugMug(new List<string>(args).GetRange(3, args.Length - 3), postArgs);

                GetImagesInfoArguments infoArgs = new GetImagesInfoArguments();
                infoArgs.AlbumName = args[2];
                foreach (SmugMugImageInfo info in api.GetImagesInfo(infoArgs))
                {
                    Console.WriteLine("{0}\tcaption: {1}\tkeywords: {2}\tcamera: {3} {4}", info.FileName, info.ImageCaption, info.KeyWords, info.EXIFData.Make, info.EXIFData.Model);
                }
                return 0;
            }
            catch (SmugMugApiException ex)
            {
                Console.WriteLine(ex.ToString());
                return 1;
            }
        }
    }
}
