/*
 * Models one text or barcode element on a label in the designer and keeps its on-screen size in
 * step with its settings. Each setter that can change size calls AtualizarDimensoes, which sizes
 * text from font size and line count or, for barcodes, renders the value with ZXing into a bitmap
 * and derives width and height from it. The derived size, preview text and image are left out of
 * JSON and exposed read-only with change notifications.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Media;
using ZXing;
using ZXing.Common;
using System.Windows.Media.Imaging;

namespace Coletor_Galdelia.Models.Editor.Zpl
{
    public class ZplElemento : INotifyPropertyChanged
    {
        private double _x, _y;
        private string _valor;
        private string _tipo; // "Texto" ou "Barcode"

        /// <summary>
        /// These defaults exist before any setter runs; the derived size stays 0 until a
        /// size-affecting setter first calls AtualizarDimensoes.
        /// </summary>
        private int _tamanhoFonte = 30;
        private int _alturaBarcode = 100;
        private int _larguraModulo = 2;
        private double _larguraBox = 200; // Px visual no designer que representa o tamanho do bloco
        private int _maxLinhas = 1;
        private string _alinhamento = "L"; // L, C, R
        private bool _isNegrito = false;
        private bool _mostrarTextoBarcode = true;

        
        private string _formatoBarcode = "Code128"; // Code128, QRCode, EAN13
        
        public int TamanhoFonte
        {
            get => _tamanhoFonte;
            set { _tamanhoFonte = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }
        
        public int AlturaBarcode
        {
            get => _alturaBarcode;
            set { _alturaBarcode = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }

        public int LarguraModulo
        {
            get => _larguraModulo;
            set { _larguraModulo = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }

        public double LarguraBox
        {
            get => _larguraBox;
            set { _larguraBox = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }

        public int MaxLinhas
        {
            get => _maxLinhas;
            set { _maxLinhas = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }

        /// <summary>
        /// Alinhamento, IsNegrito, MostrarTextoBarcode, X and Y only notify; they change no derived
        /// size.
        /// </summary>
        public string Alinhamento
        {
            get => _alinhamento;
            set { _alinhamento = value; OnPropertyChanged(); }
        }

        public bool IsNegrito
        {
            get => _isNegrito;
            set { _isNegrito = value; OnPropertyChanged(); }
        }

        public bool MostrarTextoBarcode
        {
            get => _mostrarTextoBarcode;
            set { _mostrarTextoBarcode = value; OnPropertyChanged(); }
        }

        public double X
        {
            get => _x;
            set { _x = value; OnPropertyChanged(); }
        }
        public double Y
        {
            get => _y;
            set { _y = value; OnPropertyChanged(); }
        }

        public string FormatoBarcode
        {
            get => _formatoBarcode;
            set { _formatoBarcode = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }

        public string Valor
        {
            get => _valor;
            set { _valor = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }
        
        /// <summary>
        /// Only "Texto" and "Barcode" are handled; any other value, including the initial null,
        /// ends in the 100-wide placeholder box at AlturaBarcode height.
        /// </summary>
        public string Tipo
        {
            get => _tipo;
            set { _tipo = value; OnPropertyChanged(); AtualizarDimensoes(); }
        }

        // Texto para exibir na etiqueta e na prévia
        // Se for tag dinâmica, exibe um valor de exemplo fixo conforme o formato
        [JsonIgnore]
        public string TextoVisivel
        {
            // A Valor containing both { and } counts as a tag: FormatoBarcode EAN13 shows the
            // thirteen-digit sample, a QR name the sample URL, any other barcode the eight-digit
            // sample, and a text element keeps the tag as written. The checks run in order, so
            // EAN13 wins even on a text element.
            get
            {
                var val = Valor ?? "";
                if (val.Contains("{") && val.Contains("}"))
                {
                    if (FormatoBarcode == "EAN13") return "7891234567895";
                    if (FormatoBarcode == "QR_CODE" || FormatoBarcode == "QRCode") return "http://www.exemplo.com.br";
                    if (Tipo == "Barcode") return "12345678";
                }
                return val;
            }
        }

        /// <summary>
        /// Written only by AtualizarDimensoes and GerarImagemBarcode; since every size-affecting
        /// setter recomputes, the values after the last such assignment reflect all of them,
        /// whatever order JSON deserialization sets properties in.
        /// </summary>
        private double _larguraCalculada, _alturaCalculada;
        [JsonIgnore]
        public double LarguraCalculada
        {
            get => _larguraCalculada;
            private set { _larguraCalculada = value; OnPropertyChanged(); }
        }
        
        [JsonIgnore]
        public double AlturaCalculada
        {
            get => _alturaCalculada;
            private set { _alturaCalculada = value; OnPropertyChanged(); }
        }

        private ImageSource? _imagemBarcode;
        [JsonIgnore]
        public ImageSource? ImagemBarcode
        {
            get => _imagemBarcode;
            private set { _imagemBarcode = value; OnPropertyChanged(); }
        }

        private void AtualizarDimensoes()
        {
            if (Tipo == "Texto")
            {
                LarguraCalculada = LarguraBox;
                // Example: TamanhoFonte 30 and MaxLinhas 2 give height 30 × 1.2 × 2 = 72, with
                // width taken straight from LarguraBox.
                AlturaCalculada = TamanhoFonte * 1.2 * MaxLinhas; 
            }
            else
            {
                // Anything other than "Texto" comes here, and GerarImagemBarcode itself filters
                // for "Barcode".
                GerarImagemBarcode();
            }
        }

        private void GerarImagemBarcode()
        {
            // A non-barcode element or a blank value clears the image and falls back to a 100-wide
            // box at AlturaBarcode height, the same result as a failed render.
            if (Tipo != "Barcode" || string.IsNullOrWhiteSpace(Valor))
            {
                ImagemBarcode = null;
                LarguraCalculada = 100;
                AlturaCalculada = AlturaBarcode;
                return;
            }

            try
            {
                // Unrecognised FormatoBarcode names stay Code 128; only the exact strings QRCode
                // and EAN13 switch the format.
                var format = BarcodeFormat.CODE_128;
                if (FormatoBarcode == "QRCode") format = BarcodeFormat.QR_CODE;
                if (FormatoBarcode == "EAN13") format = BarcodeFormat.EAN_13;

                // Zero width, height and margin with PureBarcode make the writer return its
                // smallest image with no human-readable text, which the code below scales by
                // LarguraModulo.
                var writer = new BarcodeWriterPixelData
                {
                    Format = format,
                    Options = new EncodingOptions
                    {
                        Width = 0,
                        Height = 0,
                        Margin = 0,
                        PureBarcode = true
                    }
                };

                string textoParaZxing = TextoVisivel;
                // Texto fixo inválido para EAN13 faria o ZXing estourar erro;
                // nesse caso usamos um número de exemplo no lugar.
                if (!(textoParaZxing.Contains("{") && textoParaZxing.Contains("}")))
                {
                    if (format == BarcodeFormat.EAN_13)
                    {
                        // ajusta pra bater a regra de 13 digitos do ean, usando numero fixo de exemplo
                        if (textoParaZxing.Length < 12 || !long.TryParse(textoParaZxing, out _))
                        {
                            textoParaZxing = "0000000000000"; 
                        }
                    }
                }

                var pixelData = writer.Write(textoParaZxing);
                
                // Calcula o "zoom" da renderização em pixel-perfect (largura do módulo)
                if (FormatoBarcode == "QRCode")
                {
                    // Example: if ZXing returns a 25-pixel-square matrix and LarguraModulo is 2,
                    // the element becomes 50 × 50.
                    LarguraCalculada = pixelData.Width * LarguraModulo;
                    AlturaCalculada = pixelData.Height * LarguraModulo;
                }
                else
                {
                    // Para linear (C128, EAN13), a ZXing gera as barras e iremos esticar ele na horizontal com o L (Width do modulo).
                    // A altura dele (Módulo = 1 px px fixo gerado pelo ZXing) tb precisa ser reescalonada pro Y do designer visual
                    LarguraCalculada = pixelData.Width * LarguraModulo;
                    // Example: a 100-pixel-wide Code 128 image at LarguraModulo 3 becomes 300 wide
                    // and AlturaBarcode tall; the bitmap's own height is not used here.
                    AlturaCalculada = AlturaBarcode;
                }

                // Bgra32 takes four bytes per pixel, hence the stride of Width × 4; at 96 DPI each
                // bitmap pixel is one WPF device-independent unit.
                var wb = BitmapSource.Create(pixelData.Width, pixelData.Height, 96, 96,
                    PixelFormats.Bgra32, null, pixelData.Pixels, pixelData.Width * 4);
                ImagemBarcode = wb;
            }
            catch
            {
                // Any writer or bitmap failure, such as content the chosen format rejects, leaves
                // the same placeholder as a blank value.
                ImagemBarcode = null;
                LarguraCalculada = 100;
                AlturaCalculada = AlturaBarcode;
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
