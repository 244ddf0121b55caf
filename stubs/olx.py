"""Stand-in for olx.com.pk, the scraper's source. The site reaches it as its HTTP proxy (src/Web.config),
so each request line holds the absolute URL. It renders listing pages and ad pages, in the HTML shape that
Parsing and ReadCompleteAd read, from the ads of olx-ads.json beside it. Usage: olx.py PORT"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

ADS = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'olx-ads.json'), encoding='utf-8'))
PER_PAGE = 2


def listing(page):
    rows = ''
    for n in range((page - 1) * PER_PAGE, min(page * PER_PAGE, len(ADS))):
        ad = ADS[n]
        price = f'<p><strong>{ad["price"]}</strong></p>' if ad['price'] else ''
        rows += (f'<tr><td><table><tr><td><a href="http://olx.com.pk/item/{n}.html"><img src="{ad["image"]}"></a></td>'
                 f'<td><h3>{ad["title"]}</h3><p><small>{ad["category"]}» {ad["subcategory"]}\n{ad["city"]}</small></p></td>'
                 f'<td>{price}<p>{ad["date"]}</p><p>{ad["city"]}</p></td></tr></table></td></tr>')
    return f'<table id="offers_table">{rows}</table>'


def ad_page(ad):
    icons = ''.join(f'<img src="http://olx.com.pk/static/icon{k}.png">' for k in range(4))
    price = f'<strong>{ad["price"]}</strong>' if ad['price'] else ''
    return (f'<div class="clr offerbody"><div></div><div></div>'
            f'<div><h1>{ad["title"]}</h1><strong>{ad["city"]},{ad["province"]}</strong><small>{ad["date"]}</small></div>'
            f'<div class="pricelabel tcenter">{price}</div>'
            f'<p class="userdetails fleft marginleft15"><span>{ad["name"]}</span><span>{ad["status"]}</span></p>'
            f'<div class="clr fleft marginleft15 contactitem brkword"><strong>{ad["phone"]}</strong></div>'
            f'<div id="textContent"><p>{ad["description"]}</p></div>'
            f'<div id="offerbottombar"><p>{ad["note"]}</p></div>{icons}<img src="{ad["large"]}"></div>')


class Olx(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path == '/all-results/':
            body = listing(int(parse_qs(url.query).get('page', ['1'])[0]))
        elif url.path.startswith('/item/') and url.path[6:-5].isdigit() and int(url.path[6:-5]) < len(ADS):
            body = ad_page(ADS[int(url.path[6:-5])])
        else:
            return self.send_error(404)
        data = f'<html><body>{body}</body></html>'.encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/html; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(('127.0.0.1', int(sys.argv[1])), Olx).serve_forever()
