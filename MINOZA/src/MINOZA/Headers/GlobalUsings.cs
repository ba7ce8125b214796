// The LFS code names DT_PAYLOAD_TYPE, which is declared once, in MINOZA.Headers, for both the LFS
// headers and the MINOZA ones.
global using MINOZA.Headers;
