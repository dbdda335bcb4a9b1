/*
 * Fetches or reads a picture, rotates it with LEADTOOLS, resamples it and writes it out as JPEG.
 * SavePic works on a file already on disk. save2 first posts a SOAP GetDMRImage request built from
 * its arguments and decodes the Base64 image in the reply, then runs the same rotate, resize and
 * JPEG save steps. Both methods bracket their image work with RasterCodecs.Startup and Shutdown
 * and dispose the image before the codecs. They report failures only on the console, so callers
 * get no return value or exception to tell success from failure.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Leadtools;
using Leadtools.Codecs;
using Leadtools.ImageProcessing;
namespace zalrerel
{
    partial class zalrerel
    {
        /// <summary>
        /// Turns the picture at fileUrl by sRot degrees, scales it by zoom and saves it as JPEG to
        /// desFileUrl, or back over fileUrl when desFileUrl is empty. Failures are only written to the console.
        /// </summary>
        public void SavePic(string desFileUrl, int zoom, string fileUrl, string sRot)
        {
            // Startup must come before the RasterCodecs object is created, and the finally block
            // pairs it with Shutdown on every path after this point.
            RasterCodecs.Startup();
            RasterCodecs codecs = new RasterCodecs();
            RasterImage image = null;
            try
            {
                image = codecs.Load(fileUrl);
                RotateCommand command = new RotateCommand();
                // RotateCommand takes the angle in hundredths of a degree, so the string "90"
                // becomes 9000; a non-numeric string, or one outside the Int16 range, throws and
                // lands in the catch below.
                command.Angle = Convert.ToInt16(sRot) * 100;
                command.Flags = RotateCommandFlags.Resize;
                command.Run(image);

                // Both sides are multiplied by the integer zoom after rotation, so an 800x600
                // picture turned 90 degrees becomes 600x800, and with zoom 2 it ends at 1200x1600.
                SizeCommand sizeCommand = new SizeCommand(image.Width * zoom, image.Height * zoom, RasterSizeFlags.Bicubic);
                sizeCommand.Run(image);

                // An empty destination means the JPEG result overwrites the source file.
                string outFile = desFileUrl == "" ? fileUrl : desFileUrl;
                // The JPEG is saved at no more than 24 bits per pixel: a 32-bit image is written
                // at 24, while an 8-bit one keeps 8.
                codecs.Save(image, outFile, RasterImageFormat.Jpeg, image.BitsPerPixel > 24 ? 24 : image.BitsPerPixel);
            }
            catch (Exception ex)
            {
                Console.WriteLine("发生异常：" + ex.Message);
                Console.WriteLine("异常堆栈跟踪：" + ex.StackTrace);
            }
            finally
            {
                if (image != null)
                {
                    image.Dispose();
                }
                // The image is released before the codecs, and Shutdown runs last to balance the
                // Startup call.
                codecs.Dispose();
                RasterCodecs.Shutdown();
            }
        }

        /// <summary>
        /// Sends a GetDMRImage SOAP request to the DMR web service under requestUrl, then saves the
        /// returned image as JPEG to desFileUrl after rotating it by sRot degrees.
        /// </summary>
        public void save2(string UserCode, string ip, string fileId, string picId, string patNo, string outDate, string picName, string desFileUrl, string requestUrl, double sRot)
        {
            string url = $"{requestUrl}/DMRWebService/DMRWebService.asmx";
            string soapAction = "http://tempuri.org/GetDMRImage";

            // 构造 SOAP 请求内容
            string soapRequest = $@"<?xml version=""1.0"" encoding=""utf-8""?>
                            <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" 
                                            xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" 
                                            xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/""> 
                              <soap:Body>
                                <GetDMRImage xmlns=""http://tempuri.org/"">
                                  <mUserCode>{UserCode}</mUserCode>
                                  <mIp>{ip}</mIp>
                                  <mDmrId>{fileId}</mDmrId>
                                  <mPicId>{picId}</mPicId>
                                  <mPatNo>{patNo}</mPatNo>
                                  <mOutDate>{outDate}</mOutDate>
                                  <mImageName>{picName}</mImageName>
                                  <mImageType>1</mImageType>
                                </GetDMRImage>
                              </soap:Body>
                            </soap:Envelope>";
            // The whole request envelope, with the caller's values inserted unchanged, is echoed
            // to the console.
            Console.WriteLine(soapRequest);
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/xml"));
                // SOAP 1.1 services select the operation from the SOAPAction header, so it has to
                // match the GetDMRImage element in the body.
                httpClient.DefaultRequestHeaders.Add("SOAPAction", soapAction);
                HttpContent content = new StringContent(soapRequest, Encoding.UTF8, "text/xml");

                try
                {
                    // Blocks on the async call; EnsureSuccessStatusCode turns any non-2xx reply
                    // into an exception, which the outer handler catches.
                    HttpResponseMessage response = httpClient.PostAsync(url, content).Result;
                    response.EnsureSuccessStatusCode();

                    string responseText = response.Content.ReadAsStringAsync().Result;

                    XDocument doc = XDocument.Parse(responseText);
                    XNamespace ns = "http://tempuri.org/";
                    // The result element is looked up at any depth in the tempuri namespace; if it
                    // is absent, the method ends without saving or printing anything.
                    XElement resultElement = doc.Descendants(ns + "GetDMRImageResult").FirstOrDefault();

                    // Base64 decoding happens before RasterCodecs.Startup, so a malformed payload
                    // goes to the outer catch without leaving Startup unbalanced.
                    if (resultElement != null)
                    {
                        // 获取元素值
                        string base64String = resultElement.Value;

                        // 将 Base64 字符串转换为字节数组
                        byte[] imageBytes = Convert.FromBase64String(base64String);

                        // Initialize the RasterCodecs.
                        RasterCodecs.Startup();

                        // Create a new codecs object.  This does not have to be a local variable.
                        RasterCodecs codecs = new RasterCodecs();

                        RasterImage image = null;
                        try
                        {
                            // The image is decoded straight from the in-memory bytes, so no
                            // temporary file is written.
                            image = codecs.Load(new System.IO.MemoryStream(imageBytes));
                            // 保存横图
                            RotateCommand command = new RotateCommand();
                            // Convert.ToInt16 rounds the double to a whole degree before it is
                            // scaled to hundredths, so 89.6 becomes 90 and then 9000.
                            command.Angle = Convert.ToInt16(sRot) * 100;
                            // Resize lets the canvas grow, so a 90-degree turn swaps width and height.
                            command.Flags = RotateCommandFlags.Resize;
                            command.Run(image);

                            // This keeps the rotated width and height, so it only
                            // resamples bicubically at the current size.
                            SizeCommand sizeCommand = new SizeCommand(image.Width, image.Height, RasterSizeFlags.Bicubic);
                            sizeCommand.Run(image);


                            // Unlike SavePic, this method uses desFileUrl directly with no
                            // fallback path, and it applies the same 24-bit cap.
                            codecs.Save(image, desFileUrl, RasterImageFormat.Jpeg, image.BitsPerPixel > 24 ? 24 : image.BitsPerPixel);

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("发生异常：" + ex.Message);
                            Console.WriteLine("异常堆栈跟踪：" + ex.StackTrace);
                        }
                        finally
                        {
                            if (image != null)
                            {
                                image.Dispose();
                                image = null;
                            }

                            // Dispose the codecs
                            codecs.Dispose();
                            // Shutdown follows the disposal of the image and the codecs, matching
                            // the Startup made inside this branch.
                            RasterCodecs.Shutdown();

                        }


                    }

                }
                catch (Exception ex)
                {
                    // Catches HTTP, XML parsing and Base64 errors; image-processing errors are
                    // reported by the inner handler instead.
                    Console.WriteLine("Error: " + ex.Message);
                }
            }

        }
    }
}
